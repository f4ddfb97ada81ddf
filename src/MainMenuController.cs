/*
 * Drives a looping carousel of chef characters on the main menu, one per restaurant page, that
 * moves when the player drags, swipes or taps a neighbouring chef. The pointer handlers turn input
 * into a fractional page position. SetContentAnchoredPosition keeps a window of five chefs around
 * that position, reusing, destroying and spawning them, and lerps each one between five slot
 * transforms. GoToScreen tweens the position to a whole page; once it stops changing, a debounce
 * timer in Update commits the page as the current scenario and refreshes the play, unlock and
 * share buttons. The public static flags lockedInterface, firstTimeLock and unknownChef gate input
 * and mark when the selected chef has to be looked up again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MainMenuController : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler, IPointerClickHandler
{
    /// <summary>
    /// Set in Awake, so it refers to the most recently awakened controller.
    /// </summary>
    public static MainMenuController instance;
    /// <summary>
    /// Set true on every layout change and every tap, and cleared only when ActualSelectedChef
    /// finds the chef for the selected page.
    /// </summary>
    public static bool unknownChef = true;
    /// <summary>
    /// While true, crossing a page boundary in SetContentAnchoredPosition plays no tick sound.
    /// </summary>
    public static bool avoidSFX = true;
    /// <summary>
    /// EnableButtons shows the share gem when this equals the current chef's index and the daily
    /// gem is unclaimed; -1 matches no array index.
    /// </summary>
    public static int newScenario = -1;

	/// <summary>
	/// True between BlockButtons and EnableButtons; Ready and ReadyBottomPanel report false while
	/// it is set.
	/// </summary>
	public static  bool lockedInterface;

    /// <summary>
    /// OnDrag clears this and OnEndDrag restores it; OnPointerClick acts only while it is true.
    /// </summary>
    private bool canBeClick = true;

    public RectTransform swipeArea;

    /// <summary>
    /// Five slot transforms with index 2 at the centre. The absolute x of slot 0 serves as one page
    /// width in world units, and slots 1 and 3 are the tap targets for the neighbouring pages.
    /// </summary>
    [SerializeField] public Transform[] characterPositions;
    /// <summary>
    /// Lets a fast swipe move two pages; see CanSkipScreen.
    /// </summary>
    [SerializeField] public bool skipScreen;
    public GameObject playButton;
    public GameObject unlockButton;
    public Image playButtonImage;
    public Sprite normalPlayButton;
    public Sprite lockedPlayButton;

    public Text unlockButtonText;

    /// <summary>
    /// A drag counts as a swipe only if it is released within this many seconds of its start.
    /// </summary>
    public float swipeTime = 0.5f;
    /// <summary>
    /// Minimum horizontal drag distance in screen pixels for a swipe; it is compared against
    /// displacement, not speed.
    /// </summary>
    public int swipeVelocityThreshold = 50;
    /// <summary>
    /// Horizontal displacement in pixels above which a swipe may skip two pages.
    /// </summary>
    public int skipScreenVelocityThreshold = 250;

    public float tweenTime = 0.5f;
    public iTween.EaseType easeType = iTween.EaseType.easeOutExpo;

    public Transform chefsContainer;
    /// <summary>
    /// Local y from which the chef container starts the intro tween; the tween ends at 0.
    /// </summary>
    public float animStartPos;

    /// <summary>
    /// Scratch list reused on every layout: it first holds the five page ids the window needs, then
    /// only the ids that still have to be spawned.
    /// </summary>
    private List<int> charactersSpawnedAux=new List<int>(6);
    /// <summary>
    /// Scratch list of window ids that already have a live chef.
    /// </summary>
    private List<int> charactersSpawnedToRemoveAux= new List<int>(6);
    /// <summary>
    /// Every live chef, paired with the page id it shows.
    /// </summary>
    private List<Tuple<int,ChefController>> spawnedCharacters=new List<Tuple<int,ChefController>>(6);
    /// <summary>
    /// The same live entries in slot order for the current layout; index 2 is the centre chef.
    /// </summary>
    private List<Tuple<int,ChefController>> orderedSpawnedCharacters=new List<Tuple<int,ChefController>>(6);
    public static bool finishedAnimation;

    private Vector2 dragStartPos;
    private Vector2 pointerStartLocalCursor;
    private float startTime;
    private bool isSwipe;
    /// <summary>
    /// Screen-space displacement from the drag start to the latest drag point; its x sign sets the
    /// swipe direction.
    /// </summary>
    private Vector2 velocity;
    /// <summary>
    /// Continuous carousel position in pages. A whole number means that page is centred, and the
    /// fractional part drives the lerp between slots.
    /// </summary>
    private float pagePos;
    /// <summary>
    /// Target page. It can go below 0 or past screenCount because every use wraps it with mod.
    /// </summary>
    public int selectedPage;
    private int screenCount;
    [HideInInspector]
    public bool dragging;
    /// <summary>
    /// Debounce countdown that restarts on every layout change; Update commits the page only after
    /// it drops below zero.
    /// </summary>
    private float scenarioTimer;
    public float scenarioDelay;
    /// <summary>
    /// The pos passed to the previous SetContentAnchoredPosition call. It decides which side new
    /// chefs spawn on and detects page crossings for the tick sound.
    /// </summary>
    private float lastPos;
    /// <summary>
    /// While true, every pointer handler ignores input.
    /// </summary>
    public static bool firstTimeLock;
    /// <summary>
    /// EnableButtons sets this when the unlock price is affordable, and Update then pulses the
    /// unlock button.
    /// </summary>
    private bool unlockButtonBlink;
    public GameObject shareButton;
    public GameObject leaderboardButton;
    public Image shareGem;
    public Image shareIcon;

    /// <summary>
    /// Slides the chef container vertically from animStartPos to 0 over 0.67 seconds and names
    /// AllowInteraction as the completion callback.
    /// </summary>
    private void TweenChefs()
    {
        iTween.ValueTo(chefsContainer.gameObject, iTween.Hash("from", animStartPos  , "to", 0f, "easeType", iTween.EaseType.easeInOutCubic, "time", 0.67f, "onupdate", (Action<float>) ((x) => {
                SetChefsPosition(x);
            }), "oncomplete", "AllowInteraction"));
    }

    /// <summary>
    /// TweenChefs refers to this method by a string name, so renaming it breaks that link without a
    /// compile error.
    /// </summary>
    public void AllowInteraction()
    {
       finishedAnimation = true;
    }
    
    /// <summary>
    /// Tweens pagePos from its current value to page and lays out the chefs again on every frame.
    /// When the tween ends it calls EnableButtons, which is referred to by name.
    /// </summary>
    private void TweenPage(int page)
    {
        iTween.ValueTo(gameObject, iTween.Hash("from", pagePos, "to", page, "easeType", easeType, "time", tweenTime, "onupdate", (Action<float>) ((x) => {
                SetContentAnchoredPosition(x);
            }), "oncomplete", "EnableButtons"));
    }

    void Awake()
    {
        instance = this;
    }

    // Use this for initialization
    void Start ()
    {

    }

    /// <summary>
    /// Starts on the stored scenario's page. screenCount must be set before the first layout
    /// because every slot id is taken modulo it. The layout spawns the chefs at once, so GoToScreen
    /// then tweens over no distance.
    /// </summary>
    public void Initialize()
    {
        selectedPage = GeneralStats.actualScenario.content;
        pagePos = selectedPage;
        screenCount = GeneralStats.maxRestaurants;

        SetContentAnchoredPosition(pagePos);
        GoToScreen(selectedPage);
        EnableButtons();
    }

    /// <summary>
    /// Stops any running page tween so it does not fight the finger. It records the start point and
    /// time for SwipeValidator and locks the buttons.
    /// </summary>
    public void OnBeginDrag(PointerEventData eventData)
    {
        if(firstTimeLock)
        return;

        if (eventData.button != PointerEventData.InputButton.Left || !gameObject.activeSelf)
            return;

        dragging = true;
        iTween.Stop(gameObject);
        dragStartPos = eventData.position;
        startTime = Time.time;
        pointerStartLocalCursor = Vector2.zero;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(swipeArea, eventData.position, eventData.pressEventCamera, out pointerStartLocalCursor);
        pointerStartLocalCursor = Camera.main.ScreenToWorldPoint(eventData.position);
        // Stays locked until the page tween completes or the debounce timer expires, because both
        // paths call EnableButtons.
        BlockButtons();
        GameControl.instance.HideXPBar();
    }

    public void OnDrag(PointerEventData eventData)
    {
       if(firstTimeLock)
        return;
      
        if (eventData.button != PointerEventData.InputButton.Left || !gameObject.activeSelf)
            return;
        canBeClick = false;
        DragContent(eventData);
        // This is evaluated again on every drag event, so only the state at the last move decides
        // whether the release counts as a swipe.
        isSwipe = SwipeValidator(eventData.position);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if(firstTimeLock)
        return;
        canBeClick = true;
        if (eventData.button != PointerEventData.InputButton.Left || !gameObject.activeSelf)
            return;
        Debug.Log("DRAG");
        // Picks the target page from the final drag state; GoToScreen then tweens away the
        // leftover fraction.
        ScreenChangeValidate();
        GoToScreen(selectedPage);
        dragging = false;
    }

    /// <summary>
    /// A tap with almost no pointer movement selects a neighbour when it lands within 0.75 world
    /// units of a point 0.75 above slot 1 or slot 3. Any other tap keeps the page but still snaps
    /// to it again and restarts the debounce.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
      if(firstTimeLock)
      return;
        if (eventData.delta.magnitude < 0.1f && canBeClick)
        {
            unknownChef = true;
            Debug.Log("CLICK");
            int selected = selectedPage;

            var worldPos = Camera.main.ScreenToWorldPoint(eventData.position);
            var dis = Vector2.Distance(worldPos, new Vector2(characterPositions[1].transform.position.x, characterPositions[1].transform.position.y) + Vector2.up * 0.75f);
            var dis2 = Vector2.Distance(worldPos, new Vector2(characterPositions[3].transform.position.x, characterPositions[3].transform.position.y) + Vector2.up * 0.75f);


            if (dis < 0.75f)
            {
                GameControl.instance.HideXPBar();
                selected--;
                MelvovexAudio.WEvent("button");
            }
            else if (dis2 < 0.75f)
            {
                GameControl.instance.HideXPBar();
                selected++;

                MelvovexAudio.WEvent("button");

            }
            BlockButtons();
            selectedPage = selected;
            scenarioTimer = scenarioDelay;
            GoToScreen(selectedPage);
        }
    }

    /// <summary>
    /// A leftward swipe (negative x) advances the page. Example: displacement (-120, 10) with no
    /// skip moves selectedPage up one, while a slow drag that leaves pagePos at 3.6 rounds to page
    /// 4.
    /// </summary>
    private void ScreenChangeValidate()
    {
        if (isSwipe)
        {
            Debug.Log("is swipe");
            float xVelocity = Mathf.Abs(velocity.x);
            float yVelocity = Mathf.Abs(velocity.y);
            bool increase = velocity.x < 0;

            bool skipValidation = CanSkipScreen(xVelocity, increase);
            int modifier = (skipValidation) ? 2 : 1;

            selectedPage = (increase) ? selectedPage + modifier : selectedPage - modifier;
        }
        else
        {
            Debug.Log("is not swipe");
            selectedPage = Mathf.RoundToInt(pagePos);
        }
    }

    /// <summary>
    /// Skipping needs the skipScreen flag, a positive threshold and a swipe longer than that
    /// threshold. A skip of two pages needs at least two pages left in that direction.
    /// </summary>
    private bool CanSkipScreen(float velocity, bool increase)
    {
        if (!skipScreen || skipScreenVelocityThreshold <= 0 || velocity <= skipScreenVelocityThreshold)
            return false;

        return (increase) ? selectedPage < screenCount - 2 : selectedPage > 1;
    }

    /// <summary>
    /// A drag counts as a swipe only if it is younger than swipeTime, mostly horizontal, longer
    /// than swipeVelocityThreshold pixels and shorter than one page in world units. A longer drag
    /// falls back to rounding pagePos.
    /// </summary>
    private bool SwipeValidator(Vector2 currentPosition)
    {
        // Stored for ScreenChangeValidate; this is total displacement in pixels, not a rate.
        velocity = (currentPosition - dragStartPos);

        bool swipeTimeOk = (Time.time - startTime) < swipeTime;

        bool swipeDistanceOk;
        float xVelocity = Mathf.Abs(velocity.x);
        float yVelocity = Mathf.Abs(velocity.y);
        swipeDistanceOk = (xVelocity > yVelocity && xVelocity > swipeVelocityThreshold);

        bool withinOnePage = (Mathf.Abs(Camera.main.ScreenToWorldPoint(currentPosition).x - Camera.main.ScreenToWorldPoint(dragStartPos).x) < Mathf.Abs(characterPositions[0].position.x));

        return swipeTimeOk && swipeDistanceOk && withinOnePage;
    }

    /// <summary>
    /// Maps the horizontal world-space drag to pages, so moving the pointer left by one slot-0
    /// width advances one page. Example: with size 4 and selectedPage 2, moving 2 units left gives
    /// dragOffset 2 and pagePos 2.5.
    /// </summary>
    private void DragContent(PointerEventData eventData)
    {

        if(firstTimeLock)
  return;
        Vector2 localCursor;
        // Returns early when the screen point cannot be projected onto the swipe area's plane.
        if (!RectTransformUtility.ScreenPointToLocalPointInRectangle
            (swipeArea, eventData.position, eventData.pressEventCamera, out localCursor))
            return;

        localCursor = Camera.main.ScreenToWorldPoint(eventData.position);
        float size = Mathf.Abs(characterPositions[0].position.x);
        
        float dragOffset = (localCursor.x - pointerStartLocalCursor.x) * -1;
        pagePos = selectedPage + (dragOffset / size);
        SetContentAnchoredPosition(pagePos);
    }

    /// <summary>
    /// Returns a displacement that grows more slowly than overStretching, approaching viewSize.
    /// Example: overStretching equal to viewSize gives (1 - 1/1.55) times viewSize, about 0.355 of
    /// it.
    /// </summary>
    private float RubberDelta(float overStretching, float viewSize)
    {
        return (1 - (1 / ((Mathf.Abs(overStretching) * 0.55f / viewSize) + 1))) * viewSize * Mathf.Sign(overStretching);
    }

    /// <summary>
    /// Snaps the layout to the whole selected page without tweening.
    /// </summary>
    public void ResetPos()
    {
        SetContentAnchoredPosition(selectedPage);
    } public void ResetPos2()
    {
        // Lays the chefs out again at the last position, which ChangedChef uses after swapping a
        // chef in place.
        SetContentAnchoredPosition(lastPos);
    }
    /// <summary>
    /// Rebuilds the five-chef window for pos and places each chef between slots. Live chefs whose
    /// page id is still in the window are reused, the rest are destroyed, and missing ids are
    /// spawned. It also restarts the debounce and records pos as lastPos, so each tween frame and
    /// drag event delays the commit of the page.
    /// </summary>
    private void SetContentAnchoredPosition(float pos)
    {
        unknownChef = true;
        pagePos = pos;

        charactersSpawnedAux.Clear();
        charactersSpawnedToRemoveAux.Clear();
        orderedSpawnedCharacters.Clear();
        for (int i = -2; i < 3; i++)
        {
            // Example with six pages and pagePos 0.2: the rounded page is 0, so i from -2 to 2
            // yields the ids 4, 5, 0, 1, 2, and page 0 sits at the centre index.
            int id = (int)mod(i + Mathf.RoundToInt(pagePos), screenCount);
            if (id < 0)
            {
                id = screenCount + id;
            }
            charactersSpawnedAux.Add(id);
        }

        // Keeps window order for the live chefs and notes their ids so that only the missing ones
        // get spawned.
        for (int i = 0; i < charactersSpawnedAux.Count; i++)
        {
            var index = -1;
            for (int j = 0; j < spawnedCharacters.Count; j++)
            {
                if (spawnedCharacters[j].Item1 == charactersSpawnedAux[i])
                {
                    index = j;
                    break;
                }
            }
            if(index != -1)
            {
                orderedSpawnedCharacters.Add(spawnedCharacters[index]);
                charactersSpawnedToRemoveAux.Add(charactersSpawnedAux[i]);
            }
        }

       
        for (int i = 0; i < spawnedCharacters.Count; i++)
        {
            if(!orderedSpawnedCharacters.Contains(spawnedCharacters[i]))
            {
                Destroy(spawnedCharacters[i].Item2.gameObject);
                spawnedCharacters.Remove(spawnedCharacters[i]);
                // Step back after Remove so the element that shifted into i is checked next.
                i--;
            }
        }


        for (int i = 0; i < charactersSpawnedToRemoveAux.Count; i++)
        {
          
            charactersSpawnedAux.Remove(charactersSpawnedToRemoveAux[i]);
        }
        // Moving forward, new ids are appended after the reused ones; otherwise they go in at the
        // front. Example with six pages, when the rounded position goes from 3 to 4: the window 1
        // to 5 becomes 2, 3, 4, 5, 0, so 2 to 5 are reused, 1 is destroyed and 0 is appended.
        if(lastPos < pos)
        {

            for (int i = 0; i < charactersSpawnedAux.Count; i++)
            {
                if(i >= charactersSpawnedAux.Count || charactersSpawnedAux[i] >= GeneralStats.maxRestaurants)
                {
                    Debug.Log("asd");
                }
                var aux = Instantiate(GameControl.instance.characterPrefabs[GeneralStats.GetChef(charactersSpawnedAux[i])], chefsContainer).GetComponent<ChefController>();
                spawnedCharacters.Add(new Tuple<int, ChefController>(charactersSpawnedAux[i], aux));
                // Provisional layer; the slot loop below sets every ordered chef's layer by its
                // slot.
                aux.SetLayerSoft(spawnedCharacters.Count == 3 ? "PlayerFront" : "PlayerBack");
              
                orderedSpawnedCharacters.Add(spawnedCharacters[spawnedCharacters.Count - 1]);
                aux.ActivateFire(false);
                // Locked when either the chef or its restaurant is not unlocked.
                aux.SetLocked(!GeneralStats.chefs[GeneralStats.GetChef(charactersSpawnedAux[i])].Unlocked()||!GeneralStats.unlockedRestaurants.prefs[aux.index].content);
                // Blink is derived from the lock renderer's visibility, so it is read after
                // SetLocked.
                aux.SetBlink(!aux.lockRenderer.enabled, false);
                // A negative equipped value keeps the prefab's own look; otherwise the value is
                // the key into each skin dictionary.
                if(GeneralStats.skinsEquipped.prefs[aux.index].content >= 0)
                {
                    aux.SetSkin(SkinsController.instance.skinsBodiesDictionary[GeneralStats.skinsEquipped.prefs[aux.index].content],
                    SkinsController.instance.skinsArmsDictionary[GeneralStats.skinsEquipped.prefs[aux.index].content],
                    SkinsController.instance.skinsBackDictionary[GeneralStats.skinsEquipped.prefs[aux.index].content],
                    SkinsController.instance.skinsFrontDictionary[GeneralStats.skinsEquipped.prefs[aux.index].content],
                    SkinsController.instance.skinsBehindEyesDictionary[GeneralStats.skinsEquipped.prefs[aux.index].content],
                    SkinsController.instance.isKigurumiDictionary[GeneralStats.skinsEquipped.prefs[aux.index].content], GeneralStats.skinsEquipped.prefs[aux.index].content);
                }
            }
        }
        else
        {
   
            for (int i = 0; i < charactersSpawnedAux.Count; i++)
            {
                if(i >= charactersSpawnedAux.Count || charactersSpawnedAux[i] >= GeneralStats.maxRestaurants)
                {
                    Debug.Log("asd");
                }
                var aux = Instantiate(GameControl.instance.characterPrefabs[GeneralStats.GetChef(charactersSpawnedAux[i])], chefsContainer).GetComponent<ChefController>();
                // Inserted at index 0 of both lists, so new chefs come before the reused ones.
                spawnedCharacters.Insert(0, new Tuple<int, ChefController>(charactersSpawnedAux[i], aux));
                aux.SetLayerSoft(spawnedCharacters.Count == 3 ? "PlayerFront" : "PlayerBack");
              
                orderedSpawnedCharacters.Insert(0, spawnedCharacters[0]);
                aux.ActivateFire(false);
                aux.SetLocked(!GeneralStats.chefs[GeneralStats.GetChef(charactersSpawnedAux[i])].Unlocked()||!GeneralStats.unlockedRestaurants.prefs[aux.index].content);
                aux.SetBlink(!aux.lockRenderer.enabled, false);
                if(GeneralStats.skinsEquipped.prefs[aux.index].content >= 0)
                {
                    aux.SetSkin(SkinsController.instance.skinsBodiesDictionary[GeneralStats.skinsEquipped.prefs[aux.index].content],
                    SkinsController.instance.skinsArmsDictionary[GeneralStats.skinsEquipped.prefs[aux.index].content],
                    SkinsController.instance.skinsBackDictionary[GeneralStats.skinsEquipped.prefs[aux.index].content],
                    SkinsController.instance.skinsFrontDictionary[GeneralStats.skinsEquipped.prefs[aux.index].content],
                    SkinsController.instance.skinsBehindEyesDictionary[GeneralStats.skinsEquipped.prefs[aux.index].content],
                    SkinsController.instance.isKigurumiDictionary[GeneralStats.skinsEquipped.prefs[aux.index].content], GeneralStats.skinsEquipped.prefs[aux.index].content);
                }
            }
        }
        // Fraction of the way from the lower whole page toward the next one, for negative
        // positions too. Example: 3.3 gives 0.3, while -0.3 truncates to 0 with fraction -0.3, so
        // factor is 0.7, measured from -1.
        float factor = pagePos < 0 ? 1 - Mathf.Abs(pagePos - (int)pagePos) : Mathf.Abs(pagePos - (int)pagePos);

        // The bias shifts both values 0.1 in the direction of motion, so the tick fires a tenth of
        // a page before an integer is reached. The sign test covers zero, where truncation maps
        // both -0.5 and 0.5 to 0. Example moving forward: 0.85 to 0.95 compares 0 with 1 and
        // ticks.
        var bias = 0.1f;
        if(pos < lastPos)
        {
            bias = - 0.1f;
        }
        if( (int)(lastPos + bias) != (int)(pos + bias) || System.Math.Sign(lastPos + bias) != System.Math.Sign(pos + bias))
        {
            if (!avoidSFX)
            {
                MelvovexAudio.WEvent("tick");
            }
           
        }
        
        // Below one half the rounding went down, so index 2 is the lower page and slides from the
        // centre toward slot 1. Indices 1, 3 and 4 likewise move one slot down, and index 0 stays
        // at slot 0.
        if(factor < 0.5f)
        {
            for (int i = 0; i < orderedSpawnedCharacters.Count; i++)
        {
            orderedSpawnedCharacters[i].Item2.SetLayerSoft(i == 2 ? "PlayerFront" : "PlayerBack");
            if (i == 2)
            {
                orderedSpawnedCharacters[i].Item2.transform.localPosition = Vector3.Lerp(characterPositions[2].localPosition, characterPositions[1].localPosition, factor);
                orderedSpawnedCharacters[i].Item2.transform.localScale = Vector3.Lerp(characterPositions[2].localScale, characterPositions[1].localScale, factor);
            }
            else if (i == 1)
            {
                orderedSpawnedCharacters[i].Item2.transform.localPosition = Vector3.Lerp(characterPositions[1].localPosition, characterPositions[0].localPosition, factor);
                orderedSpawnedCharacters[i].Item2.transform.localScale = Vector3.Lerp(characterPositions[1].localScale, characterPositions[0].localScale, factor);
            }
            else if (i == 0)
            {
                orderedSpawnedCharacters[i].Item2.transform.localPosition = characterPositions[0].localPosition;
                orderedSpawnedCharacters[i].Item2.transform.localScale = characterPositions[0].localScale;
            }
            else if (i == 3)
            {
                orderedSpawnedCharacters[i].Item2.transform.localPosition = Vector3.Lerp(characterPositions[3].localPosition, characterPositions[2].localPosition, factor);
                orderedSpawnedCharacters[i].Item2.transform.localScale = Vector3.Lerp(characterPositions[3].localScale, characterPositions[2].localScale, factor);
            }
            else if (i == 4)
            {
                orderedSpawnedCharacters[i].Item2.transform.localPosition = Vector3.Lerp(characterPositions[4].localPosition, characterPositions[3].localPosition, factor);
                orderedSpawnedCharacters[i].Item2.transform.localScale = Vector3.Lerp(characterPositions[4].localScale, characterPositions[3].localScale, factor);
            }
            else
            {
                orderedSpawnedCharacters[i].Item2.transform.localPosition = characterPositions[4].localPosition;
                orderedSpawnedCharacters[i].Item2.transform.localScale = characterPositions[4].localScale;
            }
        }
        }
        else
        {
            // At one half or more the rounding went up, so index 2 is the upper page still coming
            // in from slot 3. Each entry sits one slot higher than in the other branch, and index
            // 4 waits at slot 4. Example: factor 0.7 puts index 2 seventy percent of the way from
            // slot 3 to slot 2.
            for (int i = 0; i < orderedSpawnedCharacters.Count; i++)
        {
            orderedSpawnedCharacters[i].Item2.SetLayerSoft(i == 2 ? "PlayerFront" : "PlayerBack");
            if (i == 1)
            {
                orderedSpawnedCharacters[i].Item2.transform.localPosition = Vector3.Lerp(characterPositions[2].localPosition, characterPositions[1].localPosition, factor);
                orderedSpawnedCharacters[i].Item2.transform.localScale = Vector3.Lerp(characterPositions[2].localScale, characterPositions[1].localScale, factor);
            }
            else if (i == 0)
            {
                orderedSpawnedCharacters[i].Item2.transform.localPosition = Vector3.Lerp(characterPositions[1].localPosition, characterPositions[0].localPosition, factor);
                orderedSpawnedCharacters[i].Item2.transform.localScale = Vector3.Lerp(characterPositions[1].localScale, characterPositions[0].localScale, factor);
            }
            else if (i == 4)
            {
                orderedSpawnedCharacters[i].Item2.transform.localPosition = characterPositions[4].localPosition;
                orderedSpawnedCharacters[i].Item2.transform.localScale = characterPositions[4].localScale;
            }
            else if (i == 2)
            {
                orderedSpawnedCharacters[i].Item2.transform.localPosition = Vector3.Lerp(characterPositions[3].localPosition, characterPositions[2].localPosition, factor);
                orderedSpawnedCharacters[i].Item2.transform.localScale = Vector3.Lerp(characterPositions[3].localScale, characterPositions[2].localScale, factor);
            }
            else if (i == 3)
            {
                orderedSpawnedCharacters[i].Item2.transform.localPosition = Vector3.Lerp(characterPositions[4].localPosition, characterPositions[3].localPosition, factor);
                orderedSpawnedCharacters[i].Item2.transform.localScale = Vector3.Lerp(characterPositions[4].localScale, characterPositions[3].localScale, factor);
            }
            else
            {
                orderedSpawnedCharacters[i].Item2.transform.localPosition = characterPositions[4].localPosition;
                orderedSpawnedCharacters[i].Item2.transform.localScale = characterPositions[4].localScale;
            }
        }
        }


        scenarioTimer = scenarioDelay;


        
        lastPos = pos;
    }


    /// <summary>
    /// Applies the lock state again to the live chefs without respawning them, using each
    /// controller's own index.
    /// </summary>
    public void RefreshLocked()
    {
        for (int i = 0; i < spawnedCharacters.Count; i++)
        {
            spawnedCharacters[i].Item2.SetLocked(!GeneralStats.chefs[GeneralStats.GetChef(spawnedCharacters[i].Item2.index)].Unlocked()||!GeneralStats.unlockedRestaurants.prefs[spawnedCharacters[i].Item2.index].content);
        }
    }

    /// <summary>
    /// Replaces the live chef whose controller index equals _index with a fresh instance of its
    /// current prefab, keeping its place in spawnedCharacters. It then lays the chefs out again at
    /// lastPos to position and layer the new chef. If no live chef matches, entry 2 is replaced.
    /// </summary>
    public void ChangedChef(int _index)
    {
        var index = 2;
        for (int i = 0; i < spawnedCharacters.Count; i++)
        {
            if(spawnedCharacters[i].Item2.index == _index)
            {index = i;}
        }
            var aux = spawnedCharacters[index].Item2;
            var change = Instantiate(GameControl.instance.characterPrefabs[GeneralStats.GetChef(_index)], chefsContainer).GetComponent<ChefController>();
            spawnedCharacters[index] = new Tuple<int, ChefController>(_index, change);
            change.SetLayerSoft(spawnedCharacters.Count == 3 ? "PlayerFront" : "PlayerBack");      
            change.ActivateFire(false);
            change.SetLocked(!GeneralStats.chefs[GeneralStats.GetChef(_index)].Unlocked()||!GeneralStats.unlockedRestaurants.prefs[change.index].content);
            change.SetBlink(!change.lockRenderer.enabled, false);
            if(GeneralStats.skinsEquipped.prefs[change.index].content >= 0)
                {
                    change.SetSkin(SkinsController.instance.skinsBodiesDictionary[GeneralStats.skinsEquipped.prefs[change.index].content],
                    SkinsController.instance.skinsArmsDictionary[GeneralStats.skinsEquipped.prefs[change.index].content],
                    SkinsController.instance.skinsBackDictionary[GeneralStats.skinsEquipped.prefs[change.index].content],
                    SkinsController.instance.skinsFrontDictionary[GeneralStats.skinsEquipped.prefs[change.index].content],
                    SkinsController.instance.skinsBehindEyesDictionary[GeneralStats.skinsEquipped.prefs[change.index].content],
                    SkinsController.instance.isKigurumiDictionary[GeneralStats.skinsEquipped.prefs[change.index].content], GeneralStats.skinsEquipped.prefs[change.index].content);
                }
            Destroy(aux.gameObject);
            ResetPos2();
    }


      /// <summary>
      /// Stops any running tween first so that two tweens never drive pagePos at once.
      /// </summary>
      public void GoToScreen(int screenNumber)
    {
        selectedPage = screenNumber;
        iTween.Stop(gameObject);
        TweenPage(screenNumber);
    }

    /// <summary>
    /// True once the interface is unlocked, the debounce has expired and no drag is in progress.
    /// </summary>
    public bool Ready()
    {
        return (!lockedInterface && scenarioTimer < 0 && !dragging);
    }
	
	    public bool ReadyBottomPanel()
    {
        // Also requires the current chef's restaurant to be unlocked.
        return (!lockedInterface && scenarioTimer < 0 && !dragging && GeneralStats.unlockedRestaurants.prefs[GameControl.instance.chef.index].content);
    }

    /// <summary>
    /// Needs a prior layout so that orderedSpawnedCharacters has a centre entry at index 2.
    /// </summary>
    public void StartAnim()
    {
        TweenChefs();
        orderedSpawnedCharacters[2].Item2.HappyFace();
        MelvovexAudio.WEvent("welcome");
    }

    /// <summary>
    /// Counts down the debounce. When it expires outside a drag, the buttons are enabled again, and
    /// if the wrapped page differs from the stored scenario, the new scenario is saved and applied.
    /// </summary>
    void Update()
    {
        if (scenarioTimer > 0)
        {
            scenarioTimer -= Time.deltaTime;

            if (scenarioTimer < 0 && !dragging)
            {
                EnableButtons();
            }
        }

        // Example: selectedPage -1 with six pages maps to scenario 5.
        int actual = (int)mod(selectedPage, screenCount);

        if (scenarioTimer < 0 && !dragging && GeneralStats.actualScenario.content != actual)
        {
            GeneralStats.actualScenario.SetValue(actual, false);

            GameControl.instance.ChangeScenario(GeneralStats.actualScenario.content);
            EnableButtons();
        }

        // PingPong of twice the level time gives a scale cycle from 0.9 to 1.1 and back each
        // second. The play button pulses while the scenario's firstScenarioGame flag is false.
        playButton.transform.localScale = Vector3.one * (!GeneralStats.firstScenarioGame.prefs[GeneralStats.actualScenario.content].content ? Mathf.Lerp(0.9f,1.1f, Mathf.PingPong(Time.timeSinceLevelLoad*2,1)) : 1);

        unlockButton.transform.localScale = Vector3.one * (unlockButtonBlink ? Mathf.Lerp(0.9f,1.1f, Mathf.PingPong(Time.timeSinceLevelLoad*2,1)) : 1);

        shareButton.transform.localScale = Vector3.one * (shareGem.enabled ? Mathf.Lerp(0.9f,1.1f, Mathf.PingPong(Time.timeSinceLevelLoad*2,1)) : 1);
    }

    /// <summary>
    /// Float remainder shifted into the range from 0 up to m for positive m. Example: mod(-1, 6)
    /// gives 5.
    /// </summary>
    private float mod(float x, float m)
    {
        float r = x % m;
        return r < 0 ? r + m : r;
    }

    /// <summary>
    /// Snaps to the whole selected page, puts the selected chef at slot 2's world position and
    /// parks every other live chef at world (30, 30, 0).
    /// </summary>
    internal void PrepareForPlay()
    {
        iTween.Stop(gameObject);
        SetContentAnchoredPosition(selectedPage);
        for (int i = 0; i < spawnedCharacters.Count; i++)
        {
            if(spawnedCharacters[i].Item1 != (int)mod(selectedPage, screenCount))
            {   spawnedCharacters[i].Item2.transform.position = new Vector3(30, 30, 0);}
            else
            {
              spawnedCharacters[i].Item2.transform.position = characterPositions[2].position;
            }
        }
    }
    /// <summary>
    /// Returns the live chef for the wrapped selected page and clears unknownChef, or returns null
    /// when no chef is spawned for it.
    /// </summary>
    public ChefController ActualSelectedChef()
    {
        
        
        int index = (int)mod(selectedPage, screenCount);
        
        
        for (int i = 0; i < spawnedCharacters.Count; i++)
        {
            if(spawnedCharacters[i].Item1 == index)
            {   unknownChef = false;
                return spawnedCharacters[i].Item2;
            }
        }
        return null;
    }

    /// <summary>
    /// Blocks pointer input and stages the play layout.
    /// </summary>
    public void SetFirstTime()
    {
        firstTimeLock = true;
        PrepareForPlay();
    }

    /// <summary>
    /// Restores input and the normal five-chef layout at the selected page.
    /// </summary>
    public void CancelFirstTime()
    {
        firstTimeLock = false;
        ResetPos();
    }

    private void BlockButtons()
    {
        lockedInterface = true;
    }

    /// <summary>
    /// Unlocks the interface and sets up the bottom buttons for the current chef's restaurant. When
    /// it is unlocked, play, share and leaderboard are shown. Otherwise the unlock button shows the
    /// price, in white and pulsing when hard coins cover it and in red otherwise, and the play
    /// image switches to the locked sprite when the price is not covered.
    /// </summary>
    public void EnableButtons()
    {
        lockedInterface = false;
        if(GeneralStats.unlockedRestaurants.prefs[GameControl.instance.chef.index].content)
        {
            playButton.SetActive(true);
            unlockButton.SetActive(false);

            shareButton.SetActive(true);
            leaderboardButton.SetActive(true);
            shareGem.enabled = newScenario == GameControl.instance.chef.index && !GeneralStats.dailyShareGemClaimed.content;
            
            GameControl.instance.ShowXPBar();
            playButtonImage.sprite = normalPlayButton;

        }
        else
        {
            playButton.SetActive(false);
            unlockButton.SetActive(true);

            shareButton.SetActive(false);
            leaderboardButton.SetActive(false);
            unlockButtonBlink = GeneralStats.scenarioPrices[GameControl.instance.chef.index].content <= GeneralStats.hardCoins.content;
            unlockButtonText.text = string.Empty + GeneralStats.scenarioPrices[GameControl.instance.chef.index].content;
            unlockButtonText.color = GeneralStats.scenarioPrices[GameControl.instance.chef.index].content <= GeneralStats.hardCoins.content ? Color.white : Color.red;
            playButtonImage.sprite = GeneralStats.scenarioPrices[GameControl.instance.chef.index].content <= GeneralStats.hardCoins.content ? normalPlayButton : lockedPlayButton;


        }
    }

    /// <summary>
    /// Called on each frame of the intro tween.
    /// </summary>
    private void SetChefsPosition(float y)
    {
        chefsContainer.localPosition = new Vector3(0,y,0);
    }
}
