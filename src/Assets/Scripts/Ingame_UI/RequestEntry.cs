using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// An unanswered offer in the requests panel; a click opens it.
/// </summary>
public class RequestEntry : MonoBehaviour
{
    public DiplomaticMessage LinkedMessage;

    public void Entry_Click()
    {
        Can_Popups_Code.CreatePopupRequest(this.LinkedMessage);
    }
}
