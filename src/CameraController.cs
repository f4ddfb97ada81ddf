/*
 * Fits the camera viewport and UI canvases to the screen's aspect ratio. Update compares the
 * screen size with the last size it saw; when it changes, OnAspectChanged gets a clamped aspect
 * from ComputeCameraAspect, letterboxes or pillarboxes cam.rect, and rescales every subscribed
 * canvas. CanvasFix components register through SubscribeCanvas into two static parallel lists,
 * one for the canvas and one for its original reference resolution, so each rescale starts from
 * the unscaled value. The instance marked main sets itself as instance in Awake, destroys any
 * other main camera, and applies safe-area anchors to the canvases already registered.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CameraController : MonoBehaviour
{
    public static CameraController instance;

    public bool main = false;
    public bool forceCameraSize = false;

    public Camera cam;

    #region canvases
    /// <summary>
    /// Parallel to m_canvasesRect: index i in one list always refers to the same canvas in the
    /// other, so every add or remove has to touch both lists.
    /// </summary>
    public static List<CanvasFix>   m_canvases = null;
    public static List<Vector2>     m_canvasesRect = null;

    public static List<CanvasFix> canvases
    {
        get
        {
            if (m_canvases == null)
            {
                m_canvases = new List<CanvasFix>(10);
            }
            return m_canvases;
        }
    }

    public static List<Vector2> canvasesRect
    {
        get
        {
            if (m_canvasesRect == null)
            {
                m_canvasesRect = new List<Vector2>(10);
            }
            return m_canvasesRect;
        }
    }
    #endregion

    /// <summary>
    /// Last screen size seen by Update. Both start at 0, so the first Update always runs
    /// OnAspectChanged.
    /// </summary>
    private int prevScreenWidth;
    private int prevScreenHeight;
    private int effectiveScreenWidth;
    private int effectiveScreenHeight;

    public static bool hasSafeArea = false;

    public float cameraSize = 5;
    public float cameraSize2 = 6;

    private Vector2 landscapeMinAspectRatio = new Vector2( 3 ,  4);
    private Vector2 landscapeMaxAspectRatio = new Vector2( 9 , 19.5f);
    private Vector2 portraitMinAspectRatio  = new Vector2(19.5f ,  9  );
    private Vector2 portraitLimitMinAspectRatio = new Vector2(16 ,  9  );
	private Vector2 portraitMaxAspectRatio  = new Vector2( 4 ,  3);

    /// <summary>
    /// Static so the static SubscribeCanvas can use it. ComputeCameraAspect resets it to 1 on each
    /// call and raises it only for portrait screens narrower than 9:16.
    /// </summary>
    private static float heightMultiplier = 1;
    private float camAspect = 1.0f;

    private float prevSize = 0;

    public bool splash = false;

    /// <summary>
    /// Written only when a portrait aspect falls below 9:16. Otherwise it keeps its previous value,
    /// which Awake uses to lerp the forced camera size.
    /// </summary>
    public static float afterLimitProportion;
    public static bool afterLimitProportionDone;

    public float aspect
    {
        get
        {
            return camAspect;
        }
    }

    #region callbacks
    void Awake()
    {
        if (forceCameraSize)
        {
            float screenAspect = (float)Screen.width / (float)Screen.height;
            ComputeCameraAspect(screenAspect);
            // Proportion 0 (an aspect of 9:16) gives cameraSize, and proportion 1 (9:19.5 or
            // narrower) gives cameraSize2.
            cam.orthographicSize = Mathf.Lerp(cameraSize, cameraSize2, afterLimitProportion);
        }
        
        if (main)
        {
            if (Camera.main != cam && Camera.main != null)
            {
                Destroy(Camera.main);
            }
            instance = this;
            // Walks backwards so that RemoveAt on a destroyed canvas does not shift entries that
            // are still to be visited.
            for (int i = canvases.Count - 1; i >= 0; i--)
            {
                if (canvases[i] != null)
                {
                    // Scales from the stored original height rather than the current one, so
                    // repeated passes do not compound the factor.
                    canvases[i].canvasScaler.referenceResolution = new Vector2(canvases[i].canvasScaler.referenceResolution.x, (heightMultiplier * canvasesRect[i].y) / cam.rect.height);
                    FixSafeArea(canvases[i]);
                }
                else
                {
                    canvases.RemoveAt(i);
                    canvasesRect.RemoveAt(i);
                }
            }
        }
        hasSafeArea = HaveSafeArea();

        // Runs the first size check at once, before any frame is drawn.
        Update();
    }

    public static void FixSafeArea(CanvasFix _canvas)
    {
        if (_canvas.safeContent != null)
        {
            Rect safeArea = Screen.safeArea;
            Vector2 anchorMin, anchorMax;

            // Vertical bounds follow the safe area, which counts from the bottom as the anchors do,
            // while the horizontal anchors always span the full width. Example: height 2436, safe y
            // 102, safe height 2202 gives anchors y ≈ 0.042 to 0.946.
            anchorMin = new Vector2(0 , safeArea.position.y);
            anchorMax = new Vector2(_canvas.canvas.pixelRect.width, safeArea.size.y + safeArea.position.y);
            anchorMin.x /= _canvas.canvas.pixelRect.width;
            anchorMin.y /= _canvas.canvas.pixelRect.height;
            anchorMax.x /= _canvas.canvas.pixelRect.width;
            anchorMax.y /= _canvas.canvas.pixelRect.height;

            foreach (RectTransform rect in _canvas.safeContent)
            {
                if (rect != null)
                {
                    rect.anchorMin = anchorMin;
                    rect.anchorMax = anchorMax;
                }
            }
        }
    }
    #endregion

    public static void SubscribeCanvas(CanvasFix _canvas)
    {
        canvases.Add(_canvas);
        // Stores the reference resolution before it is changed, as the base for every later
        // rescale.
        canvasesRect.Add(_canvas.canvasScaler.referenceResolution);
        if (instance != null)
        {
            _canvas.canvasScaler.referenceResolution = new Vector2(_canvas.canvasScaler.referenceResolution.x, (heightMultiplier * _canvas.canvasScaler.referenceResolution.y) / instance.cam.rect.height);
            FixSafeArea(_canvas);
        }
        else
        {
            // With no main instance yet, only the height is scaled here. Safe-area anchors wait
            // for the main instance's Awake, which walks the list.
            _canvas.canvasScaler.referenceResolution = new Vector2(_canvas.canvasScaler.referenceResolution.x, (heightMultiplier * _canvas.canvasScaler.referenceResolution.y) / Camera.main.rect.height);
        }
        _canvas.canvasScaler.enabled = true;
    }

    public static void UnsubscribeCanvas(CanvasFix _canvas)
    {
        if (canvases.Contains(_canvas))
        {
            // IndexOf is taken before Remove, so the matching entry in canvasesRect can be dropped
            // at the same position.
            int _index = canvases.IndexOf(_canvas);
            canvases.Remove(_canvas);
            canvasesRect.RemoveAt(_index);
        }
    }

    void Update()
    {
        if (prevScreenWidth != Screen.width || prevScreenHeight != Screen.height)
        {
            prevScreenWidth = Screen.width;
            prevScreenHeight = Screen.height;

            // Skips zero sizes, which would make the aspect division meaningless.
            if (prevScreenWidth > 0 && prevScreenHeight > 0)
            {
                OnAspectChanged();
            }
        }

        if (prevSize != Camera.main.orthographicSize)
        {
            prevSize = Camera.main.orthographicSize;
        }
    }

    private void OnAspectChanged()
    {
        float screenAspect = (float)prevScreenWidth / (float)prevScreenHeight;

        ComputeCameraAspect(screenAspect);

        bool letterBox = screenAspect > camAspect;

        Rect camRect = cam.rect;

        // Portrait example: a 900x1000 screen has aspect 0.9, which clamps to 0.75. letterBox is
        // true, scaleHeight is 0.833, width is 0.833 and x is 0.083. A 0.4 screen clamps up to
        // 0.4615, which gives height 0.867 and y 0.067.
        float scaleHeight = letterBox ? camAspect / screenAspect : screenAspect / camAspect;

        camRect.width = letterBox ? scaleHeight : 1.0f;
        camRect.height = letterBox ? 1.0f : scaleHeight;

        camRect.x = letterBox ? (1.0f - scaleHeight) * 0.5f : 0f;
        camRect.y = letterBox ? 0f : (1.0f - scaleHeight) * 0.5f;

        effectiveScreenWidth = (int)(camRect.width * prevScreenWidth);
        effectiveScreenHeight = (int)(camRect.height * prevScreenHeight);

        cam.rect = camRect;

        for (int i = canvases.Count - 1; i >= 0; i--)
        {
            if (canvases[i] != null)
            {
                canvases[i].canvasScaler.referenceResolution = new Vector2(canvases[i].canvasScaler.referenceResolution.x, (heightMultiplier * canvasesRect[i].y) / cam.rect.height);
                FixSafeArea(canvases[i]);
            }
            else
            {
                canvases.RemoveAt(i);
                canvasesRect.RemoveAt(i);
            }
        }
    }

    private void ComputeCameraAspect(float screenAspect)
    {
        bool landscape = screenAspect > 1;

        heightMultiplier = 1;

        if (landscape)
        {
            float minLandscapeAspect = landscapeMinAspectRatio.x / landscapeMinAspectRatio.y;
            float maxLandscapeAspect = landscapeMaxAspectRatio.x / landscapeMaxAspectRatio.y;
            camAspect = Mathf.Clamp(screenAspect, minLandscapeAspect, maxLandscapeAspect);
        }
        else
        {

            // Portrait bounds are stored inverted and read as y/x. They run from 9/19.5 ≈ 0.4615
            // to 3/4 = 0.75, with 9/16 = 0.5625 as the limit below which extra height is added.
            float minPortraitAspect = portraitMinAspectRatio.y / portraitMinAspectRatio.x;
            float maxPortraitAspect = portraitMaxAspectRatio.y / portraitMaxAspectRatio.x;
            float minLimitPortraitAspect = portraitLimitMinAspectRatio.y / portraitLimitMinAspectRatio.x;
            camAspect = Mathf.Clamp(screenAspect, minPortraitAspect, maxPortraitAspect);
            if (camAspect < minLimitPortraitAspect)
            {
                // This equals 0.5625 / camAspect. At 0.4615, canvas reference heights grow by
                // about 1.22 and afterLimitProportion is 1.
                heightMultiplier = (portraitLimitMinAspectRatio.y / camAspect) / portraitLimitMinAspectRatio.x;
                afterLimitProportion = Mathf.InverseLerp(minLimitPortraitAspect, minPortraitAspect, camAspect);
                afterLimitProportionDone = true;
            }
        }
    }

    public static bool HaveSafeArea()
    {
        // Only Portrait and LandscapeLeft are checked, so any other orientation reports no safe
        // area.
        if (Screen.orientation == ScreenOrientation.Portrait)
        {
            if (Screen.height != Screen.safeArea.height)
            {
                return true;
            }
            return false;
        }
        else if (Screen.orientation == ScreenOrientation.LandscapeLeft)
        {
            if (Screen.width != Screen.safeArea.width)
            {
                return true;
            }
            return false;
        }
        return false;
    }
}
