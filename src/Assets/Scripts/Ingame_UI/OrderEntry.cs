/*
 * Shows one StrategicOrder as a list row, with its name and, for an order with a target, that
 * nation's flag. Clicks go to the enclosing PopupCommand, which reads the order back through
 * GetLinkedOrder.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A strategic order in the command popup's list; a click selects it.
/// </summary>
public class OrderEntry : MonoBehaviour
{
    public Text Title;
    public Image TargetFlag;
    public bool Selected;

    private StrategicOrder order;

    public void SetOrder(StrategicOrder order)
    {
        this.order = order;
        this.Title.text = order.GetName();
        // Orders without a target hide the flag image rather than leaving it blank.
        this.TargetFlag.gameObject.SetActive(order.Target != null);
        if (order.Target != null)
        {
            order.Target.ShowFlag(this.TargetFlag);
        }
        this.GetComponent<Image>().enabled = false;
    }

    public void Entry_Click()
    {
        this.GetComponentInParent<PopupCommand>().Order_Click(this.gameObject);
    }

    public StrategicOrder GetLinkedOrder()
    {
        return this.order;
    }
}
