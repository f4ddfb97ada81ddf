// Stands in for Unity's UI (UnityEngine.UI), its event types (UnityEngine.EventSystems) and UnityEvent
// (UnityEngine.Events): the components hold their values and draw nothing; pointer data is what the player's drag
// and click commands send.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    /// <summary>
    /// The components only hold values; a Button click runs its listeners, and the first
    /// EventSystem enabled is current.
    /// </summary>
    public enum TextAnchor { UpperLeft = 0, MiddleCenter = 4, MiddleRight = 5 }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : MonoBehaviour
    {
        public Color color { get; set; } = Color.white;
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
        public float fillAmount { get; set; } = 1;
    }

    public class Text : Graphic
    {
        string value = "";
        public string text { get { return value; } set { this.value = value ?? ""; } }
        public TextAnchor alignment { get; set; }
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable { get; set; } = true;
    }

    public class Button : Selectable, IPointerClickHandler
    {
        /// <summary>
        /// OnPointerClick invokes this for every click, unlike Unity's Button, which ignores clicks
        /// unless it is active and interactable and the left button was used.
        /// </summary>
        public UnityEvent onClick { get; set; } = new UnityEvent();

        // A click calls the On Click list.
        public void OnPointerClick(PointerEventData eventData) { onClick.Invoke(); }
    }

    public class InputField : Selectable
    {
        string value = "";
        public string text { get { return value; } set { this.value = value ?? ""; } }
    }

    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : MonoBehaviour
    {
        public Vector2 velocity { get; set; }
    }

    [RequireComponent(typeof(Canvas))]
    public class CanvasScaler : MonoBehaviour
    {
        public Vector2 referenceResolution { get; set; } = new Vector2(800, 600);
        public float matchWidthOrHeight { get; set; }
    }

    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : MonoBehaviour
    {
        public RectOffset padding { get; set; } = new RectOffset();
    }

    public class HorizontalLayoutGroup : LayoutGroup { }
}

namespace UnityEngine.EventSystems
{
    /// <summary>The first enabled event system is the current one.</summary>
    public class EventSystem : MonoBehaviour
    {
        static EventSystem first;
        public static EventSystem current { get { return first; } set { first = value; } }

        void OnEnable() { if (first == null) first = this; }
        void OnDisable() { if (first == this) first = null; }
    }

    public interface IBeginDragHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler { void OnEndDrag(PointerEventData eventData); }
    public interface IPointerClickHandler { void OnPointerClick(PointerEventData eventData); }

    public class PointerEventData
    {
        public enum InputButton { Left }

        public PointerEventData(EventSystem eventSystem) { }

        public InputButton button { get; set; }
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        // Overlay canvases press without a camera.
        public Camera pressEventCamera { get { return null; } }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    [Serializable]
    public class UnityEvent
    {
        // Kept through Instantiate, as a button's On Click list is.
        List<UnityAction> calls = new List<UnityAction>();

        /// <summary>
        /// Unity's Instantiate drops listeners added this way and keeps only persistent ones, but
        /// here they are copied.
        /// </summary>
        public void AddListener(UnityAction call) { calls.Add(call); }
        public void Invoke() { foreach (var c in calls.ToArray()) c(); }
    }
}
