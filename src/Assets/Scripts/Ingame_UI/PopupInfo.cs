/*
 * Fills an info popup with a title, a text and one flag per given nation, and runs the optional
 * OkClicked callback after OK closes the popup.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupInfo : PopupGeneral
{
    public Text Title;
    public Text Content;
    public Image Icon;

    public System.Action OkClicked;

    public void Show(string title, string content, Nation[] nations)
    {
        this.Title.text = title;
        this.Content.text = content;
        // Icon is only a hidden template: each nation gets its own active copy under the same
        // parent, so an empty array shows no flag.
        this.Icon.gameObject.SetActive(false);
        foreach (Nation nation in nations)
        {
            GameObject newIcon = Instantiate(this.Icon.gameObject);
            newIcon.SetActive(true);
            newIcon.transform.SetParent(this.Icon.transform.parent);
            newIcon.transform.localScale = Vector3.one;
            nation.ShowFlag(newIcon.GetComponent<Image>());
        }
    }

    public void Ok_Click()
    {
        this.Close();
        if (this.OkClicked != null)
        {
            this.OkClicked();
        }
    }
}
