/*
 * Pans the camera by dragging with the mouse or a single finger, optionally kept within
 * MaxDistanceFromCenter of ScrollCenter. Update does nothing while the game UI is missing or a
 * popup is open. A press that starts over the UI, during a pinch zoom or with several touches sets
 * mouseIsDown, and that blocks panning until the button is released. DetectBounds derives the
 * centre and radius from the outermost provinces.
 */
using UnityEngine;

public class CamTouchScrolling : MonoBehaviour
{
    private bool mouseIsDown = false;
    private Vector3 firstMousePos;
    private Vector3 firstCamPos;

    private Camera Camera;
    public Vector3 ScrollCenter;
    public float MaxDistanceFromCenter;
    /// <summary>
    /// Total length of the current drag, reset to zero on release.
    /// </summary>
    public float CurrentScrollDistance;

    void Awake()
    {
        Camera = GetComponent<Camera>();
    }

    void Update()
    {
        if (Can_Game_UI_Code.Instance != null && !Can_Popups_Code.HasActivePopups())
        {
            if (!UICamera.IsUITouched() && !Can_Game_UI_Code.Instance.IsZooming && Input.touchCount <= 1)
            {
                if (!mouseIsDown)
                {
                    if (Input.GetMouseButtonDown(0))
                    {
                        Vector3 mp = new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0.0f);
                        // Records the world point under the pointer when the press starts.
                        firstMousePos = Camera.ScreenToWorldPoint(mp);
                    }
                    if (Input.GetMouseButton(0))
                    {
                        Vector3 nextFrameMousePos = Camera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0.0f));

                        CurrentScrollDistance += (nextFrameMousePos - firstMousePos).magnitude;

                        // The camera moves opposite to the pointer's offset, so the grabbed world
                        // point stays under the pointer. Because the camera has moved, the stored
                        // start point still gives the right offset on the next frame.
                        Vector3 addition = nextFrameMousePos - firstMousePos;
                        transform.position = transform.position - addition;

                        // A zero or negative limit turns clamping off. Otherwise the camera is
                        // pulled back onto a circle of that radius around ScrollCenter, and the
                        // radius is added to the drag length.
                        if (MaxDistanceFromCenter > 0.0f)
                        {
                            Vector3 delta = transform.position - ScrollCenter;
                            if (delta.magnitude > MaxDistanceFromCenter)
                            {
                                transform.position = ScrollCenter + delta.normalized * MaxDistanceFromCenter;
                                CurrentScrollDistance += (delta.normalized * MaxDistanceFromCenter).magnitude;
                            }
                        }
                    }
                }
            }
            else
            {
                if (Input.GetMouseButton(0))
                {
                    mouseIsDown = true;
                }
            }

            if (!Input.GetMouseButton(0))
            {
                mouseIsDown = false;
                CurrentScrollDistance = 0.0f;
            }
        }
    }

    /// <summary>
    /// Needs at least one province, since the extremes below are read without a null check.
    /// </summary>
    public void DetectBounds()
    {
        WorldController wc = WorldController.Instance;
        if (wc != null)
        {
            Province top = null;
            Province right = null;
            Province bottom = null;
            Province left = null;

            foreach(Province pro in wc.Provinces)
            {
                if (top == null || pro.transform.position.y > top.transform.position.y) top = pro;
                if (right == null || pro.transform.position.x > right.transform.position.x) right = pro;
                if (bottom == null || pro.transform.position.y < bottom.transform.position.y) bottom = pro;
                if (left == null || pro.transform.position.x < left.transform.position.x) left = pro;
            }

            // The centre is the middle of the bounding box. For example, left x of -4 and right x
            // of 6 give x = 1.
            float x = (left.transform.position.x + right.transform.position.x) / 2.0f;
            float y = (bottom.transform.position.y + top.transform.position.y) / 2.0f;

            ScrollCenter = new Vector3(x, y, transform.position.z);

            // The radius is the larger of the two centre coordinates. For example, a centre of (1,
            // 3) gives 3.
            MaxDistanceFromCenter = Mathf.Max(x, y);
        }
    }
}
