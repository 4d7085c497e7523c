using UnityEngine;
using UnityEngine.UI;

public class OrderEntry : MonoBehaviour
{
    public Text Title;
    public bool Selected;

    private StrategicOrder order;

    public void SetOrder(StrategicOrder order)
    {
        throw new System.NotImplementedException("Strategic orders (OrderEntry.SetOrder)");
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
