 /*
  * Drives a main-menu camera whose image is shown inside a UI panel, letting the player drag to
  * pan, pinch, scroll or use Page Up/Down to zoom, and click to pick provinces. Each frame, Update
  * runs picking, then panning, then zooming, then sizes the background to the view. Pointer
  * positions are turned into this camera's viewport coordinates by measuring them against the
  * panel's screen rectangle, which Scrolling caches in RenderTexRect. DetectBounds fills
  * ScrollCenter and MaxDistanceFromCenter from the province layout, and panning stays within that
  * distance only after it has run.
  */
 using UnityEngine;
 using UnityEngine.UI;

 // PreviewCamera of the main menu
 public class PreviewCamera : MonoBehaviour
 {
     public static PreviewCamera Instance;
     public static Camera CameraInstance;
     public GameObject Background;

     /// <summary>
     /// Set while the button is held after a press that began outside the panel or during
     /// multi-touch, so such a drag never pans the camera; cleared once the button is released.
     /// </summary>
     private bool mouseIsDown = false;

     /// <summary>
     /// Pinch state: the finger distance and orthographic size when the second finger landed, used
     /// as a fixed reference for the whole pinch.
     /// </summary>
     private bool zooming = false;
     private float firstDistance;
     private float firstCamZoom;

     private float CurrentScrollDistance;

     private float MaxDistanceFromCenter;

     private Touch touch1;
     private Touch touch2;

     private Vector3 firstMousePos;
     private Vector3 touch1Pos;
     private Vector3 touch2Pos;

     /// <summary>
     /// Midpoint of the outermost provinces and the camera's z, set by DetectBounds.
     /// </summary>
     private Vector3 ScrollCenter;

     /// <summary>
     /// Screen-space rectangle of the render panel; a zero width means it has not been measured
     /// yet.
     /// </summary>
     private Rect RenderTexRect;

     void Awake()
     {
         PreviewCamera.Instance = this;
         PreviewCamera.CameraInstance = GetComponent<Camera>();
         // The object starts inactive, so Update runs only after other code activates it, while
         // the static references stay usable.
         gameObject.SetActive(false);
     }

     void Update()
     {
         CheckForPick();
         Scrolling();
         Zooming();

         if (Background.activeSelf)
         {
             // Scales the background to exactly cover the view, for example size 5 and aspect 1.6
             // give 16 by 10 world units.
             var width = (CameraInstance.orthographicSize * 2) * CameraInstance.aspect;
             var height = CameraInstance.orthographicSize * 2;
             Background.transform.localScale = new Vector3(width, height, 1);
         }
     }

     void Zooming()
     {
         var prevSize = CameraInstance.orthographicSize;

         // Pinch to zoom for touch screens
         if (Input.touchCount >= 2 && zooming == false)
         {
             zooming = true;
             touch1Pos = Input.GetTouch(0).position;
             touch2Pos = Input.GetTouch(1).position;
             firstDistance = (touch2Pos - touch1Pos).magnitude;
             firstCamZoom = CameraInstance.orthographicSize;
         }

         if (Input.touchCount >= 2 && zooming == true)
         {
             Vector3 currentTouch1Pos = Input.GetTouch(0).position;
             Vector3 currentTouch2Pos = Input.GetTouch(1).position;
             var prevDist = firstDistance;
             var newDist = (currentTouch2Pos - currentTouch1Pos).magnitude;
             // Ratio of starting to current finger distance: spreading from 200 to 400 pixels
             // gives 0.5, so a starting size of 6 becomes 3, a zoom in.
             var factor = prevDist / newDist;
             CameraInstance.orthographicSize = Mathf.Clamp(firstCamZoom * factor, 1.5f, 10);
         }

         if (Input.touchCount == 0)
         {
             zooming = false;
         }

         // Scrollwheel zoom for PC
         if (Input.mouseScrollDelta.magnitude > 0)
         {
             // Scrolling up lowers the orthographic size, which zooms in; every zoom path clamps
             // to the range 1.5 to 10.
             CameraInstance.orthographicSize -= Input.mouseScrollDelta.y;
             CameraInstance.orthographicSize = Mathf.Clamp(CameraInstance.orthographicSize, 1.5f, 10);
         }

         // Buttons zoom (Page Down and Page Up)
         if (Input.GetKey(KeyCode.PageDown))
         {
             CameraInstance.orthographicSize -= 7 * Time.deltaTime;
             CameraInstance.orthographicSize = Mathf.Clamp(CameraInstance.orthographicSize, 1.5f, 10);
         }
         if (Input.GetKey(KeyCode.PageUp))
         {
             CameraInstance.orthographicSize += 7 * Time.deltaTime;
             CameraInstance.orthographicSize = Mathf.Clamp(CameraInstance.orthographicSize, 1.5f, 10);
         }

         // Maps size 1.5 to 0 and size 10 to 1, so the 0.25, 0.5 and 0.75 thresholds sit at sizes
         // 3.625, 5.75 and 7.875; going from 8.0 (0.76) to 7.8 (0.74) crosses 0.75 and refreshes
         // sprites. A single large jump past several thresholds calls UpdateMipmaps once per
         // threshold crossed.
         var old = (prevSize - 1.5f) / 8.5f;
         var current = (CameraInstance.orthographicSize - 1.5f) / 8.5f;

         if (current <= 0.75f && old > 0.75f)
         {
             UpdateMipmaps();
         }
         if (current <= 0.50f && old > 0.50f)
         {
             UpdateMipmaps();
         }
         if (current <= 0.25f && old > 0.25f)
         {
             UpdateMipmaps();
         }

         if (current >= 0.75f && old < 0.75f)
         {
             UpdateMipmaps();
         }

         if (current >= 0.50f && old < 0.50f)
         {
             UpdateMipmaps();
         }

         if (current >= 0.25f && old < 0.25f)
         {
             UpdateMipmaps();
         }
     }

     void Scrolling()
     {
         // If we havent yet saved the boundaries of the RenderTextureRawimage, do it now
         if (RenderTexRect.width == 0)
         {
             RenderTexRect = GetRenderTextureRect();
         }
         // Fit aspect ratio to the RawImage that's rendering us
         float newAspect = RenderTexRect.width / RenderTexRect.height;
         // Matching the panel's proportions keeps the rendered image from stretching inside the
         // panel.
         if (CameraInstance.aspect != newAspect)
         {
             CameraInstance.aspect = newAspect;
         }

         // Scrolling to move around
         if (Input.touchCount <= 1 && RenderTexRect.Contains(Input.mousePosition))
         {
             if (!mouseIsDown)
             {
                 if (Input.GetMouseButtonDown(0))
                 {
                     // The pointer offset from the panel's screen position, divided by the panel
                     // size, gives viewport coordinates for this camera.
                     var offset = (Input.mousePosition - (Vector3)RenderTexRect.position);
                     Vector3 pos = new Vector3(offset.x / RenderTexRect.width, offset.y / RenderTexRect.height, 0);
                     firstMousePos = CameraInstance.ViewportToWorldPoint(pos);
                 }

                 if (Input.GetMouseButton(0))
                 {
                     var offset = (Input.mousePosition - (Vector3)RenderTexRect.position);
                     Vector3 pos = new Vector3(offset.x / RenderTexRect.width, offset.y / RenderTexRect.height, 0);
                     // Shifting the camera by the gap between the pressed world point and the
                     // point now under the pointer keeps the grabbed spot under the pointer, which
                     // makes the map follow the drag.
                     transform.position -= (CameraInstance.ViewportToWorldPoint(pos) - firstMousePos);
                     CurrentScrollDistance += (CameraInstance.ViewportToWorldPoint(pos) - firstMousePos).magnitude;

                     // Zero until DetectBounds runs, and in that case panning is unbounded.
                     if (MaxDistanceFromCenter > 0)
                     {
                         var dir = transform.position - ScrollCenter;
                         if (dir.magnitude > MaxDistanceFromCenter)
                         {
                             // Pulls the camera back onto a circle of radius MaxDistanceFromCenter
                             // around ScrollCenter, keeping its direction.
                             transform.position = ScrollCenter + (dir.normalized * MaxDistanceFromCenter);
                             CurrentScrollDistance += (dir.normalized * MaxDistanceFromCenter).magnitude;
                         }
                     }
                 }
             }
         }
         else if (Input.GetMouseButton(0))
         {
             mouseIsDown = true;
         }

         if (!Input.GetMouseButton(0))
         {
             mouseIsDown = false;
             CurrentScrollDistance = 0;
         }
     }

     void CheckForPick()
     {
         // Acts only on the frame of the press, so holding or dragging never picks repeatedly.
         if (Input.GetMouseButtonDown(0))
         {
             var panel = PopupNewGame.Instance.RenderPanel;
             var rt = panel.GetComponent<RectTransform>();
             // Containment is tested with the UI camera because the panel lives in the UI canvas,
             // not in this camera's view.
             if (RectTransformUtility.RectangleContainsScreenPoint(rt, Input.mousePosition, UICamera.Instance.CameraInstance))
             {
                 Vector3 imagePos = UICamera.Instance.CameraInstance.WorldToScreenPoint(panel.transform.position);
                 var offset = (Input.mousePosition - imagePos);

                 Vector3[] fourCornersArray = new Vector3[4];
                 panel.GetComponent<RectTransform>().GetWorldCorners(fourCornersArray);
                 // GetWorldCorners returns bottom-left, top-left, top-right, bottom-right, so
                 // corners 3 minus 0 give the screen width and corners 1 minus 0 give the height.
                 float width = UICamera.Instance.CameraInstance.WorldToScreenPoint(fourCornersArray[3]).x - UICamera.Instance.CameraInstance.WorldToScreenPoint(fourCornersArray[0]).x;
                 float height = UICamera.Instance.CameraInstance.WorldToScreenPoint(fourCornersArray[1]).y - UICamera.Instance.CameraInstance.WorldToScreenPoint(fourCornersArray[0]).y;
                 Vector3 pos = new Vector3(offset.x / width, offset.y / height, 0);
                 var ray = CameraInstance.ViewportPointToRay(pos);
                 var hits = Physics2D.RaycastAll(ray.origin, ray.direction);
                 foreach (var h in hits)
                 {
                     // Only the first hit that carries a Province is passed to the current
                     // mapmode, and the loop then stops.
                     if (h.transform.gameObject.GetComponent<Province>() != null)
                     {
                         WorldController.Instance.CurrentMapmode.GetComponent<Mapmode>().OnProvinceClick(h.transform.gameObject.GetComponent<Province>());
                         break;
                     }
                 }
             }
         }
     }

     private Rect GetRenderTextureRect()
     {
         if (PopupNewGame.Instance != null)
         {
             var panel = PopupNewGame.Instance.RenderPanel;
             Vector3 imagePos = UICamera.Instance.CameraInstance.WorldToScreenPoint(panel.transform.position);
             Vector3[] fourCornersArray = new Vector3[4];
             panel.GetComponent<RectTransform>().GetWorldCorners(fourCornersArray);
             // Same corner arithmetic as in CheckForPick; the rect's position is the panel's
             // transform position in screen space.
             float width = UICamera.Instance.CameraInstance.WorldToScreenPoint(fourCornersArray[3]).x - UICamera.Instance.CameraInstance.WorldToScreenPoint(fourCornersArray[0]).x;
             float height = UICamera.Instance.CameraInstance.WorldToScreenPoint(fourCornersArray[1]).y - UICamera.Instance.CameraInstance.WorldToScreenPoint(fourCornersArray[0]).y;
             return new Rect(imagePos.x, imagePos.y, width, height);
         }

         return new Rect();
     }

     /// <summary>
     /// Reassigns every province's sprite from its terrain; called when zooming crosses one of the
     /// thresholds set in Zooming.
     /// </summary>
     public void UpdateMipmaps()
     {
         foreach (var p in WorldController.Instance.Provinces)
         {
             p.GetComponent<SpriteRenderer>().sprite = p.Terrain.GetSprite();
         }
     }

     public void DetectBounds()
     {
         var wc = WorldController.Instance;
         if (wc != null)
         {
             Province northest = null;
             Province eastest = null;
             Province southest = null;
             Province westest = null;
             foreach (var p in wc.Provinces)
             {
                 // Each test is separate, so one province can hold several extremes, for example a
                 // lone province holds all four.
                 if (northest == null || p.transform.position.y > northest.transform.position.y)
                 {
                     northest = p;
                 }
                 if (eastest == null || p.transform.position.x > eastest.transform.position.x)
                 {
                     eastest = p;
                 }
                 if (southest == null || p.transform.position.y < southest.transform.position.y)
                 {
                     southest = p;
                 }
                 if (westest == null || p.transform.position.x < westest.transform.position.x)
                 {
                     westest = p;
                 }
             }

             float scrollCenterX = (westest.transform.position.x + eastest.transform.position.x) / 2;
             float scrollCenterY = (southest.transform.position.y + northest.transform.position.y) / 2;
             // The camera's own z is kept so that snapping to the centre does not change its
             // depth.
             ScrollCenter = new Vector3(scrollCenterX, scrollCenterY, transform.position.z);

             MaxDistanceFromCenter = Mathf.Max(scrollCenterX, scrollCenterY);
         }
     }
 }
