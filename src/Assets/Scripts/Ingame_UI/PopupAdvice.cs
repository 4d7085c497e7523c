/*
 * Shows one HelpAdvice's text under the given title. A toggle that starts unchecked each time lets
 * the player set that advice's Hide flag.
 */
using UnityEngine.UI;

public class PopupAdvice : PopupGeneral
{
    public Text Title;
    public Text Content;
    public Toggle ToggleHide;

    private HelpAdvice Advice;


    public void Show ( HelpAdvice advice, string title )
    {
        Title.text = title;
        Content.text = advice.Text;
        Advice = advice;
        ToggleHide.isOn = false;
    }

    public void ToggleHide_Changed()
    {
        Advice.Hide = ToggleHide.isOn;
    }

    public void Ok_Click ( )
    {
        Close ( );
    }
}
