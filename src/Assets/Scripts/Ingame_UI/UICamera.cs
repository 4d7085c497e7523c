using UnityEngine;

/// <summary>
/// The camera that draws the canvases.
/// </summary>
public class UICamera : MonoBehaviour
{
    public static UICamera Instance;

    public Camera CameraInstance;

    void Awake()
    {
        Instance = this;
        this.CameraInstance = this.GetComponent<Camera>();
    }

    /// <summary>
    /// Whether the pointer is over one of the game's panels, so the map under it is not touched.
    /// </summary>
    public static bool IsUITouched()
    {
        foreach (Transform canvas in new Transform[] { Can_Game_UI_Code.Instance.transform, Panel_Nation_Code.Instance.transform.parent })
        {
            if (canvas.gameObject.activeInHierarchy)
            {
                foreach (Transform panel in canvas)
                {
                    if (panel.gameObject.activeInHierarchy && RectTransformUtility.RectangleContainsScreenPoint(panel.GetComponent<RectTransform>(), Input.mousePosition, Instance.CameraInstance))
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }
}
