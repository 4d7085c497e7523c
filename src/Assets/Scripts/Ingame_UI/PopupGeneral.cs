using UnityEngine;

/// <summary>
/// The base of every popup window that Can_Popups_Code creates.
/// </summary>
public class PopupGeneral : MonoBehaviour
{
    public bool Blocking;
    public bool FullscreenPopup;
    public bool Hidden;

    public virtual void Update()
    {
    }

    public void Close()
    {
        Can_Popups_Code.Instance.ActivePopups.Remove(this);
        Destroy(this.gameObject);
    }
}
