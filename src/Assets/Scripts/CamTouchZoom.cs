/*
 * Sets the camera's orthographic size from a two-finger pinch, the mouse wheel or PageUp and
 * PageDown, always clamped to 1.5..10. It refreshes the background when the size changes and the
 * province sprites when the size crosses a quarter of that range. The shared IsZooming flag on
 * Can_Game_UI_Code is raised during a pinch, and CamTouchScrolling checks it so that panning
 * pauses while zooming.
 */
using UnityEngine;

public class CamTouchZoom : MonoBehaviour
{
    private Vector3 touchCenter;
    private float firstDistance;
    private float firstCamZoom;

    private Touch touch1, touch2;
    private Vector3 touch1Pos, touch2Pos;

    private Camera Camera;

    void Awake()
    {
        Camera = GetComponent<Camera>();
    }

    void Update()
    {
        if (Can_Game_UI_Code.Instance != null && !Can_Popups_Code.HasActivePopups() && !UICamera.IsUITouched())
        {
            // At the start of a pinch, the finger distance and camera size are stored once. Later
            // frames scale from this baseline.
            if (Input.touchCount >= 2 && !Can_Game_UI_Code.Instance.IsZooming)
            {
                Can_Game_UI_Code.Instance.IsZooming = true;

                touch1Pos = Input.GetTouch(0).position;
                touch2Pos = Input.GetTouch(1).position;

                firstDistance = (touch2Pos - touch1Pos).magnitude;
                firstCamZoom = Camera.orthographicSize;
            }
            // Lifting a finger ends the pinch, so the next two-finger touch takes a new baseline.
            if (Input.touchCount < 2)
            {
                Can_Game_UI_Code.Instance.IsZooming = false;
            }

            float oldOrthoSize = Camera.orthographicSize;

            if (Can_Game_UI_Code.Instance.IsZooming && Input.touchCount >= 2)
            {
                Vector3 point1 = Input.GetTouch(0).position;
                Vector3 point2 = Input.GetTouch(1).position;

                float distance = (point2 - point1).magnitude;
                // Example: a first distance of 200 px at size 4, with the fingers now 100 px
                // apart, gives scale 2 and size 8. Spreading the fingers apart zooms in.
                float scale = firstDistance / distance;

                Camera.orthographicSize = Mathf.Clamp(firstCamZoom * scale, 1.5f, 10f);
                MainCamera.Instance.UpdateBackground();
            }

            if (Input.mouseScrollDelta.magnitude > 0.0f)
            {
                // A positive wheel y shrinks the size, which zooms in.
                Camera.orthographicSize -= Input.mouseScrollDelta.y;
                Camera.orthographicSize = Mathf.Clamp(Camera.orthographicSize, 1.5f, 10f);
            }
            if (Input.GetKey(KeyCode.PageDown))
            {
                // The keys change the size at 7 units per second, independent of frame rate.
                Camera.orthographicSize -= 7.0f * Time.deltaTime;
                Camera.orthographicSize = Mathf.Clamp(Camera.orthographicSize, 1.5f, 10f);
            }
            if (Input.GetKey(KeyCode.PageUp))
            {
                Camera.orthographicSize += 7.0f * Time.deltaTime;
                Camera.orthographicSize = Mathf.Clamp(Camera.orthographicSize, 1.5f, 10f);
            }

            if (oldOrthoSize != Camera.orthographicSize)
            {
                MainCamera.Instance.UpdateBackground();
            }

            //Update Mipmap
            float oldT = (oldOrthoSize - 1.5f) / (10.0f - 1.5f);
            float newT = (Camera.orthographicSize - 1.5f) / (10.0f - 1.5f);

            //ZOOMING OUT
            if (newT <= 0.75f && oldT > 0.75f) UpdateMipmaps();
            if (newT <= 0.50f && oldT > 0.50f) UpdateMipmaps();
            if (newT <= 0.25f && oldT > 0.25f) UpdateMipmaps();

            //ZOOMING IN
            if (newT >= 0.75f && oldT < 0.75f) UpdateMipmaps();
            if (newT >= 0.50f && oldT < 0.50f) UpdateMipmaps();
            if (newT >= 0.25f && oldT < 0.25f) UpdateMipmaps();
        }
    }

    /// <summary>
    /// Reassigns each province's sprite from its terrain. It runs only when a zoom threshold is
    /// crossed, not every frame.
    /// </summary>
    public void UpdateMipmaps()
    {
        foreach(Province pro in WorldController.Instance.Provinces)
        {
            pro.GetComponent<SpriteRenderer>().sprite = pro.Terrain.GetSprite();
        }
    }
}
