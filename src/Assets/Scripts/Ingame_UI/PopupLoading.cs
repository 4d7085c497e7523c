/*
 * Loading popup; the last awakened copy is kept in Instance, and Show sets its message.
 */
using UnityEngine.UI;

public class PopupLoading : PopupGeneral
{
    public static PopupLoading Instance;

    public Text Message;

    void Awake()
    {
        Instance = this;
    }

    public void Show(string msg)
    {
        this.Message.text = msg;
    }
}
