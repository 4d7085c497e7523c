/*
 * Main camera component that publishes itself and its Camera statically in Awake, and can stretch
 * a background object to cover the orthographic view.
 */
using UnityEngine;

public class MainCamera : MonoBehaviour
{
    public static MainCamera Instance;
    public static Camera CameraInstance;

    public Light PointLight;
    public GameObject Background;

    void Awake()
    {
        Instance = this;
        CameraInstance = GetComponent<Camera>();
    }

    /// <summary>
    /// Scales the background to the visible area: height is twice the orthographic size and width
    /// is height times aspect, e.g. size 5 at 16:9 gives 10 by about 17.8. Nothing happens while
    /// the background is inactive.
    /// </summary>
    public void UpdateBackground()
    {
        if (Background.activeSelf)
        {
            // The aspect is reset first so it follows the current screen size.
            CameraInstance.ResetAspect();

            float width = CameraInstance.orthographicSize * 2f * CameraInstance.aspect;
            float height = CameraInstance.orthographicSize * 2f;

            Background.transform.localScale = new Vector3(width, height, 1);
        }
    }
}
