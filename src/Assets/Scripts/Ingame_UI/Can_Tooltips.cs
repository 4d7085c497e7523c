using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The canvas of the tooltips: text boxes shown for a while, or until clicked where the duration is -1.
/// </summary>
public class Can_Tooltips : MonoBehaviour
{
    public static Can_Tooltips Instance;

    public GameObject PrefabTooltip;

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// A tooltip in the middle of the canvas, or where the pointer is.
    /// </summary>
    public void CreateTooltip(string text, float width, float height, float duration, bool centered = false, float alpha = 1f)
    {
        RectTransform canvas = this.GetComponent<RectTransform>();
        Vector3 position = centered ? new Vector3(canvas.rect.width / 2, canvas.rect.height / 2, 0) : Input.mousePosition;
        this.CreateTooltipXY(text, position.x, position.y, width, height, duration, alpha);
    }

    public void CreateTooltipXY(string text, float x, float y, float width, float height, float duration, float alpha)
    {
        GameObject tooltip = Instantiate(this.PrefabTooltip);
        tooltip.transform.SetParent(this.transform);
        tooltip.transform.localPosition = new Vector3(x - this.GetComponent<RectTransform>().rect.width / 2, y - this.GetComponent<RectTransform>().rect.height / 2, 0);
        tooltip.GetComponent<RectTransform>().sizeDelta = new Vector2(width, height);
        tooltip.GetComponent<Image>().color = new Color(1, 1, 1, alpha);
        tooltip.transform.Find("Text").GetComponent<Text>().text = text;
        tooltip.SetActive(true);
        if (duration > 0)
        {
            this.StartCoroutine(this.CloseLater(tooltip, duration));
        }
    }

    private IEnumerator CloseLater(GameObject tooltip, float duration)
    {
        float shown = 0;
        while (shown < duration)
        {
            yield return null;
            shown += Time.deltaTime;
        }
        Destroy(tooltip);
    }

    /// <summary>
    /// A click on a tooltip closes it.
    /// </summary>
    public void Tooltip_Click(GameObject tooltip)
    {
        Destroy(tooltip);
    }
}
