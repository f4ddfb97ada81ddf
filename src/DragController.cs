/*
 * Handles horizontal dragging of a content strip across five panels. The panels are tracked as
 * GameControl.activePanel from -2 to 2 and stored in panels[0] to panels[4]. While dragging, the
 * content follows the pointer, and each move rechecks whether the gesture counts as a swipe. On
 * release, a swipe steps one panel in its direction; otherwise the nearest panel is chosen. The
 * content then tweens to that panel. A true blockInteraction makes all three drag handlers do
 * nothing.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class DragController: MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler {
	public static bool blockInteraction=false;
	public RectTransform content;	//ScreenContainer
	public RectTransform[] panels;
	
	public float swipeTime = 0.5f;
	public int swipeVelocityThreshold = 50;

	private Vector2 dragStartPos;
	private float startTime;
	private bool isSwipe;
	bool firstFrame = true;
	private Vector2 velocity;
	private int lastPanel;

	public void OnBeginDrag(PointerEventData eventData) {
		if (blockInteraction) {
			return;
		}
		iTween.Stop(gameObject);
		dragStartPos = eventData.position;
		startTime = Time.time;
		firstFrame = true;
	}

	public void OnDrag(PointerEventData eventData) {
		if (blockInteraction) {
			return;
		}
		DragContent(eventData);

		isSwipe = SwipeValidator(eventData.position);
	}

	void DragContent(PointerEventData eventData) {
		// Converts the pointer's screen delta to world units by subtracting the world point of the
		// screen origin. It then maps the result into this object's local space and adds its x to
		// the content position.
		SetPosition(content.localPosition.x + this.transform.worldToLocalMatrix.MultiplyVector(Camera.main.ScreenToWorldPoint(eventData.delta) - Camera.main.ScreenToWorldPoint(Vector2.zero)).x);
	}

	/// <summary>
	/// A swipe is a drag within swipeTime seconds of its start whose total movement is mostly
	/// horizontal and over swipeVelocityThreshold pixels. Here velocity is that total displacement,
	/// not a speed.
	/// </summary>
	private bool SwipeValidator(Vector2 currentPosition) {
		velocity = currentPosition - dragStartPos;

		bool isTimeValid = Time.time - startTime < swipeTime;
		bool isVelocityValid = Mathf.Abs(velocity.x) > Mathf.Abs(velocity.y) && Mathf.Abs(velocity.x) > swipeVelocityThreshold;
		return isTimeValid && isVelocityValid;
	}

	public void OnEndDrag(PointerEventData eventData) {
		if (blockInteraction) {
			return;
		}
		if (eventData.button != PointerEventData.InputButton.Left || !this.gameObject.activeSelf) {
			return;
		}
		
		firstFrame = true;
		
		ScreenChangeValidate();
		GoToScreen(GameControl.activePanel);
	}

	private void GoToScreen(int panel) {
		iTween.Stop(this.gameObject);

		float positionXToReach = 0;

		if (lastPanel != panel) {
			MelvovexAudio.WEvent ("swipe");
		}
		// Panels -2 to 2 map to panels[0] to panels[4]. The content moves to the negative of the
		// panel's position so that panel ends at the origin.
		positionXToReach = -panels[panel+2].localPosition.x;

		if (lastPanel == -2) {
			SkinsController.instance.pagesController.CleanNewLastPanel();
		}

		lastPanel = panel;

		TweenPanelsContainer (content.localPosition.x, positionXToReach);
	}

	private void TweenPanelsContainer(float from, float to) {
		iTween.ValueTo(this.gameObject,iTween.Hash("from",from,"to",to,"easeType",iTween.EaseType.easeOutExpo,"time",0.3f, "onupdate", (System.Action<float>)((x) => {
			SetPosition(x);
		})));
	}

	private void ScreenChangeValidate() {
		if (isSwipe) {
			float absoluteX = Mathf.Abs(velocity.x);
			float absoluteY = Mathf.Abs(velocity.y);
			
			int currScreen=-1;

			// Dragging left (negative x) moves to the next panel. A step beyond 2 or below -2 is
			// dropped, so a left swipe on panel 2 snaps back to 2.
			currScreen = velocity.x < 0? GameControl.activePanel + 1 : GameControl.activePanel - 1;

			if(currScreen >= -2 && currScreen <= 2) {
				GameControl.activePanel = currScreen;
				GameControl.instance.RefreshNotified();
			}
		} else {
			int currScreen=-1;
			
			float shortestDistance=float.MaxValue;
			// Measures the distance from the negated content position to each panel, except the
			// middle entry, which uses the distance to the origin. The smallest distance wins, and
			// entry i becomes panel i - 2.
			float[] distances={Vector2.Distance(-content.localPosition,panels[0].localPosition),
				Vector2.Distance(-content.localPosition,panels[1].localPosition),
				Vector2.Distance(content.localPosition,Vector2.zero),
				Vector2.Distance(-content.localPosition,panels[3].localPosition),
				Vector2.Distance(-content.localPosition,panels[4].localPosition)};
			
			for(int i=0;i<distances.Length;i++) {
				if(shortestDistance>distances[i]) {
					currScreen=i-2;
					shortestDistance=distances[i];
				}
			}
			GameControl.activePanel=currScreen;
			GameControl.instance.RefreshNotified();
		}
	}
	
	private void SetPosition(float xPosition) {
		// Keeps the content within the x range from panels[0] to panels[4].
		float xSetPos = Mathf.Clamp(xPosition, panels[0].localPosition.x, panels[4].localPosition.x);
		content.localPosition = new Vector2(xSetPos,content.localPosition.y);
	}
}
