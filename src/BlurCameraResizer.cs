using UnityEngine;

/// <summary>
/// Sets this camera's viewport so it covers the target UI object at any screen aspect ratio, taking
/// 1080x1920 as the design size.
/// </summary>
public class BlurCameraResizer : MonoBehaviour
{
    [SerializeField]
    private GameObject resizeToThisObject;

    private Camera cam;
    private const float ORIGIN_W = 1080f;
    private const float ORIGIN_H = 1920f;
    private const float VIEWPORT_X = 0.119f;
    private const float VIEWPORT_W = 0.760f;
    private const float VIEWPORT_Y = 0.375f;
    private const float VIEWPORT_H = 0.383f;

    /// <summary>
    /// The design aspect ratio (9:16 = 0.5625), against which the real screen is compared.
    /// </summary>
    private const float VIEWPORT_SCREEN_RATIO = ORIGIN_W / ORIGIN_H;

    private float currentScreenRatio;

    private float screenToDesignRatio = 1;

    private float newViewPort_Y = 0.360f;
    private float newViewPort_H = 0.530f;
    private float newViewPort_X = 0.360f;
    private float newViewPort_W = 0.530f;

    private RectTransform targetObjectRect;

    private float adjustedGameContentHeight;
    private float adjustedObjectHeight;
    private float adjustedObjectY;
    private float deltaYbottomOrigin;


    private float adjustedGameContentWidth;
    private float adjustedObjectWidth;
    private float adjustedObjectX;
    private float deltaXleftOrigin;


    public void Start()
    {
        // Default scaled positions
        newViewPort_Y = VIEWPORT_Y;
        newViewPort_H = VIEWPORT_H;

        newViewPort_X = VIEWPORT_X;
        newViewPort_W = VIEWPORT_W;

        cam = GetComponent<Camera>();

        targetObjectRect = resizeToThisObject.GetComponent<RectTransform>();

        currentScreenRatio = (float)Screen.width / Screen.height;

        // Get scaling coeficient
        screenToDesignRatio = currentScreenRatio / VIEWPORT_SCREEN_RATIO;
        Log.l("P1/P2: "+ screenToDesignRatio);

        // Get canvas (game content) scaled width
        adjustedGameContentWidth = Screen.width / screenToDesignRatio;
        Log.l("Real W: " + Screen.width + " Adjusted W: " + adjustedGameContentWidth);

        // Adjust target object (blur object) width according to canvas (game content) width change
        adjustedObjectWidth = adjustedGameContentWidth / ORIGIN_W * targetObjectRect.rect.width;
        Log.l("Real Target W: "+ targetObjectRect.rect.width + " Adjusted Target W: " + adjustedObjectWidth);


        // Adjust target object (blur) X position. Must not be in center. It has some X offset set (e.g. 25, -20...)
        adjustedObjectX = adjustedGameContentWidth / ORIGIN_W * targetObjectRect.anchoredPosition.x;
        Log.l("Real Target X: " + targetObjectRect.anchoredPosition.x + " Adjusted Target X: " + adjustedObjectX);

        // Get X distance of the target's left edge from the screen's left edge
        deltaXleftOrigin = Screen.width / 2f + adjustedObjectX - (adjustedObjectWidth / 2);

        // Turns the pixel distance into a 0..1 viewport fraction.
        newViewPort_X = 1f / Screen.width * deltaXleftOrigin;

        Log.l("X from left: " + deltaXleftOrigin + " Adjusted final X: " + newViewPort_X);


        // E.g. 0.76 / 0.8 = 0.95 of the screen width on a 1080x2400 screen.
        newViewPort_W = VIEWPORT_W / screenToDesignRatio;


        cam.rect = new Rect(newViewPort_X, newViewPort_Y, newViewPort_W, newViewPort_H);
    }
}
