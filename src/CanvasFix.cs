/*
 * Registers its canvas with CameraController once and points it at canvasCamera or Camera.main. It
 * unregisters when destroyed.
 */
using UnityEngine;

[RequireComponent(typeof(Canvas))]
[RequireComponent(typeof(UnityEngine.UI.CanvasScaler))]
public class CanvasFix : MonoBehaviour
{
    public Canvas canvas;
    public Camera canvasCamera;
    public UnityEngine.UI.CanvasScaler canvasScaler;
    public RectTransform[] safeContent;

    /// <summary>
    /// Prevents double subscription, since OnEnable, Awake and Start each call CheckInit.
    /// </summary>
    private bool done = false;

    void Reset()
    {
        // The editor Reset fills the references only while canvasScaler is unassigned.
        if (canvasScaler == null)
        {
            canvas = GetComponent<Canvas>();
            canvasScaler = GetComponent<UnityEngine.UI.CanvasScaler>();
        }
    }

    void CheckInit()
    {
        if (!done)
        {
            // Falls back to Camera.main when canvasCamera is unset.
            canvas.worldCamera = canvasCamera == null ? Camera.main : canvasCamera;
            CameraController.SubscribeCanvas(this);
            done = true;
        }
    }

    void CheckFinish()
    {
        if (done)
        {
            CameraController.UnsubscribeCanvas(this);
            done = false;
        }
    }

    #region callbacks
    void OnEnable()
    {
        CheckInit();
    }
    void Awake()
    {
        CheckInit();
    }
    void Start()
    {
        CheckInit();
    }
    void OnDestroy()
    {
        CheckFinish();
    }
    #endregion
}
