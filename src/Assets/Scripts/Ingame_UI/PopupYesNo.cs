/*
 * Confirmation popup: both buttons close it, and Yes then runs the optional YesClicked callback
 * while No runs nothing.
 */
using UnityEngine.UI;

public class PopupYesNo : PopupGeneral
{
    public Text Title;
    public Text Content;

    public System.Action YesClicked;

    public void Show(string title, string content)
    {
        this.Title.text = title;
        this.Content.text = content;
    }

    public void Yes_Click()
    {
        this.Close();
        if (this.YesClicked != null)
        {
            this.YesClicked();
        }
    }

    public void No_Click()
    {
        this.Close();
    }
}
