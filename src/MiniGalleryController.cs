/*
 * Builds a horizontal gallery of boxes that wraps around and snaps to the box nearest world x 0.
 * Start clones each child of "MainSceneObject" into the source box for its pack and keys the clone
 * by its whole-number local x in a SortedDictionary. TouchKit pan, swipe and tap recognizers move
 * this controller's own transform. UpdateScrollBox wraps far boxes to the other end, and
 * UpdateItemInGallery picks and enlarges the active box. Coroutines ease the gallery into place
 * and then broadcast selection events through Messenger. Lock overlays follow InAppProducts unlock
 * state, cross-promo boxes are inserted after packs, and the per-box cache (_boxData) must be
 * rebuilt whenever boxes are added or removed.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using FullInspector;
using RENNOVIA.Services.CrossPromotion;
using UnityEngine;
using UnityEngine.SceneManagement;

public class MiniGalleryController : BaseBehavior
{
    /// <summary>
    /// Set by Awake to the first controller that wakes. The static IsMovingPack and IsRunningItem
    /// properties read __hInstance instead, which Start sets and OnDestroy clears.
    /// </summary>
    public static MiniGalleryController instance;
    /// <summary>
    /// Cached children of one gallery box. CollectBoxData fills these and stores them in _boxData
    /// keyed by the box's GameObject name.
    /// </summary>
    public struct BoxDataHolder
    {
        public GameObject renderBox;
        public GameObject lockItem;
        public GameObject character;
    }

    //This is snappy horizontal gallery controller.
    [System.NonSerialized]
    [InspectorCategory("Gallery")] public int countDraft = 30;
    /// <summary>
    /// Prefab placed under every cross-promo box by AddCrossItem, at a fixed local offset and
    /// scale.
    /// </summary>
    [InspectorOrder(20)]
    [InspectorCategory("Cross App")]
    public GameObject newAdsPromo;

    /// <summary>
    /// If left empty, Start uses Camera.main. It is used for every screen-to-ray conversion and for
    /// placing the touch zone on screen.
    /// </summary>
    [InspectorOrder(1)]
    [InspectorCategory("Gallery")] public Camera workCamera;

    /// <summary>
    /// Extra scale given to a box at the centre. With 0.2, a box at x 0 is drawn at 1.2 and a box
    /// one box-width away at 1.0.
    /// </summary>
    [InspectorCategory("Gallery")] public float activeItemGrowth = 0.2f;

    /// <summary>
    /// Colliders whose screen area blocks panning. When this is empty, Start fills it from objects
    /// tagged "TKIgnoreBound", and it is never left null.
    /// </summary>
    [InspectorCategory("Gallery")] public GameObject[] tkIgnoreBounds;
    /// <summary>
    /// Template for the lock overlay. Its name is also how CollectBoxData and AddCrossItem find a
    /// lock child inside a box.
    /// </summary>
    [InspectorCategory("Gallery")] public GameObject lockItem;

    /// <summary>
    /// Gap between neighbouring boxes for each aspect ratio. Start reads it once to set
    /// _itemDistance.
    /// </summary>
    private Dictionary<MageAppAspectRatio, float> _itemDistanceByAspect;
    /// <summary>
    /// Box templates indexed by pack index 0 to packCount-1. The renderer of element 0 also sets
    /// the width of every box.
    /// </summary>
    [InspectorCategory("Gallery")] public GameObject[] sourceBoxes;
	[InspectorCategory("Gallery")] public GameObject[] uiType;
    /// <summary>
    /// Creates the map lazily and makes sure AspectOthers is always present, seeded with the
    /// current _itemDistance (240 by default). Start's fallback lookup therefore always finds a
    /// value.
    /// </summary>
    public Dictionary<MageAppAspectRatio, float> ItemDistanceByAspect
    {
        get
        {
            if (this._itemDistanceByAspect == null)
            {
                this._itemDistanceByAspect = new Dictionary<MageAppAspectRatio, float>();
            }

            if (!this._itemDistanceByAspect.ContainsKey(MageAppAspectRatio.AspectOthers))
            {
                this._itemDistanceByAspect.Add(MageAppAspectRatio.AspectOthers, this._itemDistance);
            }

            return this._itemDistanceByAspect;
        }
        set { this._itemDistanceByAspect = value; }
    }

    /// <summary>
    /// Gallery boxes keyed by their local x, truncated to an int. Because the keys are sorted,
    /// enumeration runs left to right. Keys must stay unique and one _itemWFull apart, so any move
    /// of a box rebuilds this map.
    /// </summary>
    [System.NonSerialized] private SortedDictionary<int, GameObject> _items;
	/// <summary>
	/// Looked up by the active box's name in tap, idle, snap and disable paths. Those paths need
	/// CollectBoxData to have run after the last box was created.
	/// </summary>
	private Dictionary<string, BoxDataHolder> _boxData;
    private AppState _appState;

    private TKTapRecognizer _tapRecognizer;
    private TKSwipeRecognizer _swipeRecognizer;
    private TKPanRecognizer _panRecognizer;

    /// <summary>
    /// Number of box widths by which OnPackTap starts its slide-in animation away from the target.
    /// </summary>
    private const int itemInPack = 6;        //all items in window * 2
    /// <summary>
    /// Valid pack indices are 0 to 4. Out-of-range pack taps are ignored, and out-of-range pack
    /// data falls back to 0.
    /// </summary>
    private const int packCount = 5;
    /// <summary>
    /// Half of pi, so sin(f * PI05) rises from 0 to 1 as f goes from 0 to 1.
    /// </summary>
    private const float PI05 = 1.5707964f;

    /// <summary>
    /// A swipe only affects a pan release if it was recognised at most this many seconds earlier.
    /// </summary>
    [System.NonSerialized]
    private float timeSwipeReaction = 0.25f;

    /// <summary>
    /// Box width plus gap, which is the spacing between neighbouring keys. Both parts are truncated
    /// to ints in Start, so this is always a whole number and key arithmetic like key +
    /// (int)_itemWFull lands exactly on a neighbour.
    /// </summary>
    private float _itemWFull;
    /// <summary>
    /// Gallery height: box height plus 64, used for the touch zone.
    /// </summary>
    private float _galerryH;
    private float _itemDistance = 240f;
    /// <summary>
    /// Ray length for collider hits. Start adds the camera's far clip distance to the initial 1000.
    /// </summary>
    private float _colliderDistance = 1000f;
    /// <summary>
    /// Time of the last MiniOnActiveItem broadcast or finished move. The idle loop measures its
    /// random interval from here.
    /// </summary>
    private float _lastTimeOfStartActScenario;
    /// <summary>
    /// Distance from the first to the last box centre, (count - 1) * _itemWFull. Adding or removing
    /// a promo box changes it by one _itemWFull.
    /// </summary>
    private float __galleryLength;
    /// <summary>
    /// Smallest and largest local x among the boxes. They are refreshed only when __recalcRange is
    /// set, that is after a wrap or at start.
    /// </summary>
    private float __minLocal;
    private float __maxLocal;
    /// <summary>
    /// Rendered width of one box without the gap. It also bounds the distance over which a box
    /// grows toward the centre.
    /// </summary>
    private float _itemW;

    private int _startPack;
    private int _endPack = 4;
    /// <summary>
    /// Pack of the active box, parsed from its tag. It falls back to 0 when the tag is not a
    /// number.
    /// </summary>
    private int _packIndex;
    /// <summary>
    /// Digit read from the third character of the active character's name. It is saved to and
    /// restored from "MG_boxIdx".
    /// </summary>
    private int _itemIndex;
    /// <summary>
    /// Distance a box jumps when it wraps to the other end. It starts as count * _itemWFull, the
    /// full loop length, so a wrapped box lands exactly one slot past the opposite end.
    /// </summary>
    private int __galleryShift;
    /// <summary>
    /// Set by MaxMinKeys before promo boxes are inserted or removed.
    /// </summary>
    private int _maxKey;
    private int _minKey;
    
    /// <summary>
    /// Makes the first OnPackTap jump instantly instead of animating. Start sets it again before
    /// restoring the saved position.
    /// </summary>
    private bool __firstClickToPack = true;
    /// <summary>
    /// Tells UpdateItemInGallery to recompute __minLocal, __maxLocal and the edge packs. It is set
    /// after re-keying and cleared at the end of that method.
    /// </summary>
    private bool __recalcRange = true;
    /// <summary>
    /// True while AsyncMoveBetweenPoints runs. A new pan clears it, which stops that coroutine on
    /// its next frame.
    /// </summary>
    private bool _smoothIsMoving;
    /// <summary>
    /// True while AsyncMovePack runs. The static IsMovingPack property exposes it.
    /// </summary>
    private bool _isMovingPack;
    /// <summary>
    /// Can be set from outside through IsRunningItem. Once true, AsyncRunActiveScenario leaves its
    /// loop.
    /// </summary>
    private bool _isRunningItem;
    /// <summary>
    /// Blocks gestures and the MiniOnSelectPack broadcast from the ActiveItem setter while a pack
    /// animation or the first pack jump is in progress.
    /// </summary>
    private bool _tapLock;
    /// <summary>
    /// Chooses between the in-app purchase view and the full-version view in GetPurchases. It is
    /// read from AppSettings in Start.
    /// </summary>
    private bool _iapEnable;
    /// <summary>
    /// Once the language has changed, AddCrossItem and RemoveCrossItem refresh the layout
    /// immediately. During Start, UpdateItemInGallery runs later by itself.
    /// </summary>
    private bool _islangChanged;
    private static MiniGalleryController __hInstance;

    /// <summary>
    /// Product names indexed by the numeric pack tag of a box.
    /// </summary>
    List<string> __products = new List<string>();
    /// <summary>
    /// Pack index of every promo box added by AddCrossItem, one entry per box. OnAppLanguageChanged
    /// uses it to remove them.
    /// </summary>
    List<int> _crossPack = new List<int>();
    /// <summary>
    /// Screen pixels per world unit for the orthographic camera. For example, with a
    /// 1920-pixel-wide screen, orthographic size 384 and aspect 16/9, x is 1920 / (2 * 384 *
    /// 1.778), about 1.41.
    /// </summary>
    private Vector2 _multiplyUnits;
    /// <summary>
    /// Three boxes wide and centred on the first source box. It is turned into the screen rectangle
    /// that all three recognizers accept touches in.
    /// </summary>
    private Bounds _galleryBounds;
    private GameObject uiContainer;
    /// <summary>
    /// Reused scratch values so gesture handlers do not allocate every frame.
    /// </summary>
    Vector3 _v_cached;
    RaycastHit __hit;
    Vector3 __touchLocation = new Vector3();
    private readonly string _iapBtnUri = "UI/InAppUIViewControl";

    /// <summary>
    /// Changes only when a different object is assigned. On change it parses the new box's tag into
    /// _packIndex. It broadcasts MiniOnSelectPack only while no pack animation holds _tapLock; the
    /// animations broadcast once they finish instead.
    /// </summary>
    public GameObject ActiveItem
    {
        get { return this._activeItem; }
        private set
        {
            if (value != this._activeItem)
            {
                this._activeItem = value;
                if (this._activeItem != null)
                {
                    if (!int.TryParse(this._activeItem.tag, out this._packIndex))
                    {
                        this._packIndex = 0;
                    }

                    if (!this._tapLock && Messenger.eventTable.ContainsKey("MiniOnSelectPack"))
                    {
                        Messenger.Broadcast("MiniOnSelectPack", this._packIndex);
                    }
                }
            }
        }
    }

    private GameObject _activeItem;

    /// <summary>
    /// False when no controller has run Start or after it was destroyed.
    /// </summary>
    public static bool IsMovingPack
    {
        get { return __hInstance != null && __hInstance._isMovingPack; }
    }

    /// <summary>
    /// Setting this does nothing while no controller is registered in __hInstance.
    /// </summary>
    public static bool IsRunningItem
    {
        get { return __hInstance != null && __hInstance._isRunningItem; }
        set
        {
            if (__hInstance != null)
            {
                __hInstance._isRunningItem = value;
            }
        }
    }

    /// <summary>
    /// True while a pack animation or tap lock is active, or while a UI view is shown. Every
    /// gesture handler returns early when it is true.
    /// </summary>
    private bool LockItemController
    {
        get
        {
            if (this._tapLock || this._appState.isShowUIView)
            {
                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// Casts a ray from the screen point (z 0) against each non-null ignore-bound collider. It
    /// returns true on the first hit.
    /// </summary>
    private bool TouchInLockArea(Vector2 touchLocation)
    {
        __touchLocation.x = touchLocation.x;
        __touchLocation.y = touchLocation.y;
        Ray ray = this.workCamera.ScreenPointToRay(__touchLocation);

        for (int i = 0; i < this.tkIgnoreBounds.Length; i++)
        {
            if (this.tkIgnoreBounds[i] != null)
            {
                if (this.tkIgnoreBounds[i].GetComponent<Collider>().Raycast(ray, out this.__hit, this._colliderDistance))
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Unregisters each recognizer that exists and clears its field, so calling this twice is
    /// harmless.
    /// </summary>
    private void RemoveRecognizers()
    {
        if (this._tapRecognizer != null)
        {
            TouchKit.removeGestureRecognizer(this._tapRecognizer);
            this._tapRecognizer = null;
        }

        if (this._panRecognizer != null)
        {
            TouchKit.removeGestureRecognizer(this._panRecognizer);
            this._panRecognizer = null;
        }

        if (this._swipeRecognizer != null)
        {
            TouchKit.removeGestureRecognizer(this._swipeRecognizer);
            this._swipeRecognizer = null;
        }
    }

    /// <summary>
    /// The three recognizers share the local variables swipeVelocity, swipeStartTime, noPan,
    /// panStarting and prevItem through their closures. A swipe stores its velocity, and the
    /// pan-complete handler later turns that velocity into a number of boxes to move.
    /// </summary>
    private void AddRecognizers()
    {
        this.RemoveRecognizers();
        // A release near the centre counts as a short push only within this distance. For example,
        // 0.45 * 652 = 293.4 units.
        float shortPushRange = 0.45f * this._itemWFull;
        float tapRadius = 1.1f;
        float swipeStartTime = Time.time;
        float unitsPerPixel = TouchKit.instance.pixelsToUnityUnitsMultiplier.x;

        float pixelIsPerCm = TouchKit.instance.ScreenPixelsPerCm;       // use value in Cm
        float swipeVelocity = 0f;

        // Converts the gallery bounds to pixels using _multiplyUnits and centres the rectangle on
        // the bounds' screen position.
        TKRect touchZone = new TKRect(this._multiplyUnits.x * this._galleryBounds.size.x, this._multiplyUnits.y * this._galleryBounds.size.y, this.workCamera.WorldToScreenPoint(this._galleryBounds.center));

        this._tapRecognizer = new TKTapRecognizer(0.8f, tapRadius);
        this._tapRecognizer.boundaryFrame = touchZone;
        this._tapRecognizer.gestureRecognizedEvent += (r) =>
        {
            if (r.state == TKGestureRecognizerState.Recognized)
            {
                // A tap clears any stored swipe velocity so a later pan release does not fling.
                swipeVelocity = 0f;
                Vector2 loc = r.touchLocation();
                this.OnBoxTap(new Vector3(loc.x, loc.y, 0f));
            }
        };


        //  +++++++++++++ SWIPE ZONE +++++++++++++++++++++++++++++++
        this._swipeRecognizer = new TKSwipeRecognizer(TKSwipeDirection.Horizontal, 1f, 1.5f);
        this._swipeRecognizer.boundaryFrame = touchZone;
        this._swipeRecognizer.gestureRecognizedEvent += (r) =>
        {
            // The velocity is reset before the lock check, so a blocked swipe leaves nothing
            // behind.
            swipeVelocity = 0f;
            if (this.LockItemController)
            {
                return;
            }

            if (r.state == TKGestureRecognizerState.Recognized)
            {
                // Scales the recognizer's velocity by units per pixel and pixels per cm. A left
                // swipe is stored as negative.
                swipeVelocity = unitsPerPixel * r.swipeVelocity * pixelIsPerCm;
                swipeStartTime = Time.time;

                if (r.completedSwipeDirection == TKSwipeDirection.Left)
                {
                    swipeVelocity = -swipeVelocity;
                }
            }
        };

        // Stays true until a pan event actually moves the gallery. A pan that ends without moving
        // does nothing.
        bool noPan = true;
        bool panStarting = false;
        // The box that was active when the current pan began. The release handler compares against
        // it to detect a pan that did not change the active box.
        GameObject prevItem = this._activeItem;

        this._panRecognizer = new TKPanRecognizer(0.5f);
        this._panRecognizer.boundaryFrame = touchZone;
        // Moves the gallery by the finger's x delta in world units. It first stops any running
        // snap animation.
        this._panRecognizer.gestureRecognizedEvent += r =>
        {
            if (this.LockItemController)
            {
                return;
            }

            // Pans starting over an ignore-bound collider are ignored.
            if (this.TouchInLockArea(r.touchLocation()))
            {
                return;
            }

            this._smoothIsMoving = false;
            noPan = false;
            // Records the active box only once per pan, on its first moving event.
            if (!panStarting)
            {
                panStarting = true;
                prevItem = this._activeItem;
            }

            this._v_cached = this.transform.localPosition;
            this._v_cached.x = this._v_cached.x + unitsPerPixel * r.deltaTranslation.x;

            this.UpdateScrollBox(this._v_cached);
            return;
        };

        // On release, the gallery snaps so that the active box, or one direction steps away from
        // it, ends up at world x 0.
        this._panRecognizer.gestureCompleteEvent += r =>
        {
            panStarting = false;
            if (this.LockItemController || this._activeItem == null)
            {
                return;
            }

            if (noPan)
            {
                return;
            }

            int direction = 0;
            // The swipe velocity counts only if the swipe was recognised within timeSwipeReaction
            // seconds of this release.
            float timeDelta = Time.time - swipeStartTime;
            float swipeAbsVelocity = Mathf.Abs(swipeVelocity);
            // Three velocity bands give different fling lengths. With _itemWFull 652: velocity
            // 3000 gives round(0.5 * 3000 / 652) = 2 boxes, 5000 gives round(7.67) = 8, and 7000
            // gives round(1.5 * 7000 / 652) = 16.
            if (timeDelta <= this.timeSwipeReaction)
            {
                if (swipeAbsVelocity < 4200f)
                {
                    direction = Mathf.RoundToInt(0.5f * swipeVelocity / this._itemWFull);
                }
                else if (swipeAbsVelocity < 6500f)
                {
                    direction = Mathf.RoundToInt(swipeVelocity / this._itemWFull);
                }
                else
                {
                    direction = Mathf.RoundToInt(1.5f * swipeVelocity / this._itemWFull);
                }
            }

            swipeVelocity = 0f;
            float timeMove = 0.5f;

            // Without a fling, a short push still moves one box when three things hold: the active
            // box is within shortPushRange of the centre, the finger moved at least one unit, and
            // the active box did not change. Any other box would be at least one _itemWFull from
            // prevItem.
            if (direction == 0)
            {
                Vector3 activePos = this._activeItem.transform.position;
                if (Mathf.Abs(activePos.x) < shortPushRange && Mathf.Abs(r.deltaTranslation.x) >= 1f)
                {
                    Vector3 prevItemPos = prevItem.transform.position;
                    if (Mathf.Abs(prevItemPos.x - this._activeItem.transform.position.x) < this._itemWFull)
                    {
                        direction = (int)Mathf.Sign(r.deltaTranslation.x);
                    }
                }
            }
            else
            {
                // Longer flings take longer. Direction 1 gives 0.5 s, 3 gives 0.7 s and 4 or more
                // gives 0.8 s. Any negative direction falls below the clamp floor and gives 0.5 s.
                timeMove = Mathf.Clamp(0.4f + 0.1f * direction, 0.5f, 0.8f);
            }

            this._v_cached = this.transform.localPosition;
            // Shifts the gallery so the active box sits at world x 0, then adds direction box
            // widths. A positive direction moves the content right.
            this._v_cached.x = this._v_cached.x - this._activeItem.transform.position.x + direction * this._itemWFull;

            this._smoothIsMoving = true;
            noPan = true;
            // The coroutine runs only while _smoothIsMoving is true, which is why that flag is set
            // just before the call.
            StartCoroutine(this.AsyncMoveBetweenPoints(this.transform.localPosition, this._v_cached, timeMove));
            return;
        };

        TouchKit.addGestureRecognizer(this._panRecognizer);
        TouchKit.addGestureRecognizer(this._swipeRecognizer);
        TouchKit.addGestureRecognizer(this._tapRecognizer);
    }

    /// <summary>
    /// Keeps the gallery looping. When moving right brings the right end too close, boxes keyed
    /// past a shift point jump left by __galleryShift; moving left does the reverse. The map is
    /// then rebuilt with the new x keys.
    /// </summary>
    private void UpdateScrollBox(Vector3 newPosition)
    {
        Vector3 pos = this.transform.localPosition;
        if (newPosition.x > pos.x)
        {
            if (newPosition.x + this.__maxLocal >= this.__galleryLength - this._itemWFull)
            {
                this.__recalcRange = true;
                // Boxes more than ten widths right of the leftmost one are wrapped. For example,
                // with 30 boxes at width 652, keys above -9780 + 6520 = -3260 move 19560 units to
                // the left.
                int shifPoint = (int)this.__minLocal + (10 * (int)this._itemWFull);
                SortedDictionary<int, GameObject> tmpBox = new SortedDictionary<int, GameObject>();
                foreach (int key in this._items.Keys)
                {
                    if (key > shifPoint)
                    {
                        Vector3 newLocalPois = this._items[key].transform.localPosition;
                        newLocalPois.x -= this.__galleryShift;
                        this._items[key].transform.localPosition = newLocalPois;
                    }

                    tmpBox.Add((int)this._items[key].transform.localPosition.x, this._items[key]);
                }

                this._items.Clear();
                this._items = null;
                this._items = tmpBox;
            }
        }
        else
        {
            if (newPosition.x < pos.x)
            {
                // The leftward check uses a margin 4000 units wider, so wrapping starts earlier in
                // this direction.
                if (-newPosition.x - this.__minLocal >= this.__galleryLength - this._itemWFull - 4000f)
                {
                    this.__recalcRange = true;
                    // Boxes keyed more than seven widths left of the rightmost one are wrapped to
                    // the right end.
                    int shifPoint = (int)this.__maxLocal - (7 * (int)this._itemWFull);
                    SortedDictionary<int, GameObject> tmpBox = new SortedDictionary<int, GameObject>();
                    foreach (int key in this._items.Keys)
                    {
                        if (key < shifPoint)
                        {
                            Vector3 newLocalPois = this._items[key].transform.localPosition;
                            newLocalPois.x += this.__galleryShift;
                            this._items[key].transform.localPosition = newLocalPois;
                        }

                        tmpBox.Add((int)this._items[key].transform.localPosition.x, this._items[key]);
                    }

                    this._items.Clear();
                    this._items = null;
                    this._items = tmpBox;
                }
            }
        }

        // The position is applied only after re-keying, so UpdateItemInGallery sees the new keys
        // and positions.
        this.transform.localPosition = newPosition;
        this.UpdateItemInGallery();
    }

    /// <summary>
    /// Needs at least one box, since it indexes _items by the first key. If no box is active, the
    /// leftmost one is chosen. While __recalcRange is set it recomputes the local extents and
    /// edge-pack tags. Every box is then checked for being nearest world x 0, and every box is
    /// rescaled.
    /// </summary>
    private void UpdateItemInGallery()
    {
        int minPos = 0;
        foreach (int key in this._items.Keys)
        {
            minPos = key;
            break;
        }

        if (this._activeItem == null)
        {
            this.ActiveItem = this._items[minPos];
        }

        // Seeds both extents from the leftmost box. The loop below then widens them.
        if (this.__recalcRange)
        {
            this.__minLocal = this._items[minPos].transform.localPosition.x;
        }

        if (this.__recalcRange)
        {
            if (!int.TryParse(this._items[minPos].tag, out this._startPack))
            {
                this._startPack = 0;
            }
        }

        if (this.__recalcRange)
        {
            this.__maxLocal = this._items[minPos].transform.localPosition.x;
        }

        if (this.__recalcRange)
        {
            if (!int.TryParse(this._items[minPos].tag, out this._endPack))
            {
                this._endPack = 4;
            }
        }

        foreach (GameObject item in this._items.Values)
        {
            float localX;
            if (this.__recalcRange)
            {
                Vector3 localPos = item.transform.localPosition;
                localX = localPos.x;
                if (localX < this.__minLocal)
                {
                    this.__minLocal = localX;
                    if (!int.TryParse(item.tag, out this._startPack))
                    {
                        this._startPack = 0;
                    }
                }

                if (localX > this.__maxLocal)
                {
                    this.__maxLocal = localX;
                    if (!int.TryParse(item.tag, out this._endPack))
                    {
                        this._endPack = 4;
                    }
                }
            }

            Vector3 pos = item.transform.position;
            localX = pos.x;
            Vector3 activePos = this._activeItem.transform.position;
            // Keeps the box with the smallest absolute world x as active. Because the comparison
            // uses the current active box each time, the loop ends with the nearest one.
            if (Mathf.Abs(activePos.x) > Mathf.Abs(localX))
            {
                this.ActiveItem = item;
            }

            // Growth follows a quarter sine over one box width. With _itemW 412 and growth 0.2: x
            // 0 gives 1.2, x 206 gives 1 + 0.2 * sin(pi/4) = 1.141, and |x| of 412 or more gives
            // 1.
            float size = 1f;
            if (Mathf.Abs(localX) < this._itemW)
            {
                size += this.activeItemGrowth * Mathf.Sin(((this._itemW - Mathf.Abs(localX)) / this._itemW) * PI05);
            }

            item.transform.localScale = new Vector3(size, size, 1f);
        }

        this.__recalcRange = false;
    }

    /// <summary>
    /// Idle loop. Once a second it checks whether a random 5 to 7.5 second interval has passed
    /// since the last action. If so, it waits until the gallery is still and unlocked, then sends
    /// the active character with MiniOnActiveItem and draws a new interval.
    /// </summary>
    private IEnumerator AsyncRunActiveScenario()
    {
        yield return null;
        float timeInterval = Random.Range(5f, 7.5f);
        while (!this._isRunningItem)
        {
            yield return new WaitForSeconds(1);
            if ((Time.time - this._lastTimeOfStartActScenario > timeInterval) && this._activeItem)
            {
                while (this._smoothIsMoving || this.LockItemController)
                {
                    yield return null;
                }

                if (!this._isRunningItem)
                {
                    if (Messenger.eventTable.ContainsKey("MiniOnActiveItem"))
                    {
                        // Skipping with continue leaves the timer unchanged, so the check repeats
                        // on the next second.
                        if (this._activeItem == null || this._boxData[this._activeItem.name].character == null)
                        {
                            continue;
                        }

                        Messenger.Broadcast("MiniOnActiveItem", this._boxData[this._activeItem.name].character);
                    }

                    this._lastTimeOfStartActScenario = Time.time;
                    timeInterval = Random.Range(5f, 7.5f);
                }
            }
        }
    }

	/// <summary>
	/// Eases from start to end over time seconds. sin(acos(1 - t)) equals sqrt(2t - t^2), a
	/// circular ease-out, so at t = 0.5 the gallery has covered about 0.866 of the way. A pan can
	/// abort it by clearing _smoothIsMoving.
	/// </summary>
	private IEnumerator AsyncMoveBetweenPoints(Vector3 start, Vector3 end, float time)
	{
		if (!this._smoothIsMoving)
		{
			yield break;
		}

		float t = 0f;
		Vector3 move = end - start;
		// Refreshes wrapping and the active box at the current position before the first step.
		this.UpdateScrollBox(this.transform.localPosition);
		while (t < 1f)
		{
			if (!this._smoothIsMoving)
			{
				yield break;
			}

			t += Time.deltaTime * (1f / time);
			this.UpdateScrollBox((move * Mathf.Sin(Mathf.Acos(1f - t))) + start);
			yield return null;
		}

		// Lands exactly on end, since the last eased step can overshoot t = 1.
		this.UpdateScrollBox(end);
		this._smoothIsMoving = false;
		this._lastTimeOfStartActScenario = Time.time;
		if (Messenger.eventTable.ContainsKey("MiniOnActiveItem"))
		{
			Messenger.Broadcast("MiniOnActiveItem", this._boxData[this._activeItem.name].character);
		}

		if (Messenger.eventTable.ContainsKey("MiniOnSelectPack"))
		{
			Messenger.Broadcast("MiniOnSelectPack", this._packIndex);
		}
	}

	/// <summary>
	/// Same easing as AsyncMoveBetweenPoints, but a pan cannot abort it. It holds _tapLock and
	/// _isMovingPack for its whole run, so gestures are ignored and the setter's pack broadcast is
	/// held back until the end.
	/// </summary>
	private IEnumerator AsyncMovePack(Vector3 start, Vector3 end, float time)
	{
		this._tapLock = true;
		this._isMovingPack = true;

		float t = 0f;
		this.UpdateScrollBox(this.transform.localPosition);
		Vector3 move = end - start;

		while (t < 1f)
		{
			t += Time.deltaTime * (1f / time);
			this.UpdateScrollBox((move * Mathf.Sin(Mathf.Acos(1f - t))) + start);
			yield return null;
		}

		this.UpdateScrollBox(end);
		this._lastTimeOfStartActScenario = Time.time;

		this._tapLock = false;
		this._isMovingPack = false;

		if (Messenger.eventTable.ContainsKey("MiniOnActiveItem"))
		{
			Messenger.Broadcast("MiniOnActiveItem", this._boxData[this._activeItem.name].character);
		}

		if (Messenger.eventTable.ContainsKey("MiniOnSelectPack"))
		{
			Messenger.Broadcast("MiniOnSelectPack", this._packIndex);
		}
	}

	/// <summary>
	/// A tap on the active box opens its UI view. Otherwise it starts the purchase flow if the box
	/// is locked, or broadcasts MiniOnStartGame with the box's character. A tap on a direct
	/// neighbour slides that neighbour to the centre. Promo touches stay locked unless the tapped
	/// active box contains an OpenUIViewPromo.
	/// </summary>
	private void OnBoxTap(Vector3 mousePos)
	{
		RENNOVIA.Services.CrossPromotion.OpenUIViewPromo.lockPromoTouches = true;
		
		if (this.LockItemController || this._activeItem == null)
		{

			return;
		}

		RaycastHit hit;

		// Only a ray hit on the active box's own collider counts as tapping it.
		if (this._activeItem.GetComponent<Collider>().Raycast(this.workCamera.ScreenPointToRay(mousePos), out hit, this._colliderDistance))

		{
			OpenUIView openView = this._activeItem.GetComponentInChildren<OpenUIView>();
			var promoView = this._activeItem.GetComponentInChildren<OpenUIViewPromo>();
			if (promoView != null)
			{
				OpenUIViewPromo.lockPromoTouches = false;
			}

			if (openView != null)
			{
				openView.Invoke("DoTouch", 0f);
			}
			else
			{
				if (Messenger.eventTable.ContainsKey("MiniOnStartGame"))
				{
					MgAudioHelper.Click(1f, null);
					GameObject lockItem = this._boxData[this._activeItem.name].lockItem;
					if (lockItem && lockItem.activeSelf)
					{
						int idx;
						if (int.TryParse(this._activeItem.tag, out idx))
						{
							this.GetPurchases(idx);
						}

						return;
					}

					if (this._boxData[this._activeItem.name].character)
					{
						Messenger.Broadcast("MiniOnStartGame", this._boxData[this._activeItem.name].character);
					}
				}
			}

			return;
		}

		// Taps on neighbouring boxes are ignored while any move animation is running.
		if (this._isMovingPack || this._smoothIsMoving)
		{
			return;
		}

		int localX;

		Vector3 localP = this._activeItem.transform.localPosition;
		localX = (int)localP.x;

		GameObject item;
		Vector3 cacheP = this.transform.localPosition;
		// The right neighbour is keyed exactly one whole _itemWFull higher. Tapping it moves the
		// content left by one box.
		if (this._items.ContainsKey(localX + (int)System.Math.Ceiling(this._itemWFull)))
		{
			item = this._items[localX + (int)System.Math.Ceiling(this._itemWFull)];
			if (item.GetComponent<Collider>().Raycast(this.workCamera.ScreenPointToRay(mousePos), out hit, this._colliderDistance))

			{
				this._tapLock = true;;
				this._isMovingPack = true;
				cacheP.x -= this._itemWFull;
				StartCoroutine(this.AsyncMovePack(this.transform.localPosition, cacheP, 0.5f));
				return;
			}
		}

		// The left neighbour is keyed one _itemWFull lower. Tapping it moves the content right by
		// one box.
		if (this._items.ContainsKey(localX - (int)System.Math.Ceiling(this._itemWFull)))
		{
			item = this._items[localX - (int)System.Math.Ceiling(this._itemWFull)];
			if (item.GetComponent<Collider>().Raycast(this.workCamera.ScreenPointToRay(mousePos), out hit, this._colliderDistance))
			{
				this._tapLock = true;;
				this._isMovingPack = true;
				cacheP.x += this._itemWFull;
				StartCoroutine(this.AsyncMovePack(this.transform.localPosition, cacheP, 0.5f));
				return;
			}
		}
	}

	/// <summary>
	/// Scrolls so that box p_itemIndex of pack p_packIndex sits at the centre. The target is the
	/// first box returned for that tag that is a child of this gallery, so the target x is minus
	/// its local x minus p_itemIndex widths.
	/// </summary>
	private void OnPackTap(int p_packIndex, int p_itemIndex)
	{
		if (p_packIndex < 0 || p_packIndex >= MiniGalleryController.packCount)
		{
			return;
		}

		if (this.LockItemController || this._smoothIsMoving || this._activeItem == null)
		{
			return;
		}

		// Refreshes wrapping first, so the local positions read below are current.
		this.UpdateScrollBox(this.transform.localPosition);
		Vector3 cacheP = this.transform.localPosition;
		Vector3 tmpP;
		GameObject[] existsPack = GameObject.FindGameObjectsWithTag(p_packIndex.ToString());
		if (existsPack != null && existsPack.Length > 0)
		{
			for (int i = 0; i < existsPack.Length; i++)
			{
				if (existsPack[i].transform.parent == this.transform)
				{
					tmpP = existsPack[i].transform.localPosition;
					cacheP.x = -tmpP.x - (p_itemIndex * this._itemWFull);
					break;
				}
			}
		}

		// The first call, used by Start to restore the saved place, jumps without animation and
		// locks taps for 4 seconds. It returns before _boxData is needed, which lets Start call
		// CollectBoxData afterwards.
		if (this.__firstClickToPack)
		{
			this.__firstClickToPack = false;
			this.UpdateScrollBox(cacheP);
			this._tapLock = true;
			StartCoroutine(MgCoroutineHelper.WaitThenCallback(4, () =>
            {
                this._tapLock = false;
			}));
			return;
		}
	
		GameObject character;
		BoxDataHolder box = this._boxData[this._activeItem.name];
		character = box.character;
		// Needs the character's name to have at least three characters. A non-digit third
		// character gives item index 0.
		char idx = character.name[2];
		if (!int.TryParse(idx.ToString(), out this._itemIndex))
		{
			this._itemIndex = 0;
		}

		this._tapLock = true;
		this._isMovingPack = true;
		// When the active box is item 2 or later and the target is the next pack (4 wraps to 0),
		// the gallery animates straight there. The duration shrinks with the item: item 2 takes
		// 0.6 s and item 5 takes 0.3 s.
		if (this._itemIndex >= 2 && ((this._packIndex + 1) % MiniGalleryController.packCount) == p_packIndex)
		{
			StartCoroutine(this.AsyncMovePack(this.transform.localPosition, cacheP, 0.8f - (this._itemIndex * 0.1f)));
			return;
		}

		Vector3 tmp = cacheP;
		// Otherwise the gallery jumps six boxes past the target, on the side set by comparing pack
		// indices, and slides in over 0.8 s.
		tmp.x = (p_packIndex <= this._packIndex) ? (cacheP.x - (MiniGalleryController.itemInPack * this._itemWFull)) : (cacheP.x + (MiniGalleryController.itemInPack * this._itemWFull));

		this.UpdateScrollBox(tmp);
		StartCoroutine(this.AsyncMovePack(tmp, cacheP, 0.8f));
	}

    /// <summary>
    /// productIdx comes from a box's pack tag and selects the product name. If no listener is
    /// registered for the chosen view, it only logs an error.
    /// </summary>
    void GetPurchases(int productIdx)
    {
        if (this._iapEnable)
        {
            if (Messenger.eventTable.ContainsKey("mg_iapCreateUIView"))
            {
                Messenger.Broadcast("mg_iapCreateUIView", this.__products[productIdx], this.uiContainer);
            }
            else
            {
                Debug.LogError((this.gameObject.name + ":IAPUILockButton: Not config InApp!").AddTime());
            }
        }
        else
        {
            if (Messenger.eventTable.ContainsKey("mg_gfvCreateUIView"))
            {
                Messenger.Broadcast("mg_gfvCreateUIView", this.uiContainer, (GameObject)null);
            }
            else
            {
                Debug.LogError((this.gameObject.name + ":IAPUILockButton: Not config Get Full Version !").AddTime());
            }
        }
    }

    /// <summary>
    /// Only successful actions count. A purchase whose id contains "AllPack" is also registered
    /// with CrossManager. Every successful purchase or restore removes the locks of products that
    /// are now unlocked.
    /// </summary>
    void OnActionComplete(IAPAction command, string a_productId, bool didSucceed, string error)
    {
        if (didSucceed == false)
        {
            return;
        }

        if (command == IAPAction.Purchase)
        {
            if (a_productId.Contains("AllPack"))
            {
                GlobalSingletonBehaviour<CrossManager>.instance.RegisterInappPurchase(a_productId);
            }
        }

        if (command == IAPAction.Restore || command == IAPAction.Purchase)
        {
            this.OnUnlockProduct(true);
        }
    }

    /// <summary>
    /// A successful background restore refreshes the locks the same way as a purchase.
    /// </summary>
    void OnIdleRestored(bool checkProductId, string a_productId, bool didSucceed, string error)
    {
        if (didSucceed == false)
        {
            return;
        }

        this.OnUnlockProduct(true);
    }

    /// <summary>
    /// Destroys the cached lock of each box whose pack product is unlocked, then clears the UI view
    /// mode. It needs _boxData to be current.
    /// </summary>
    void DestroyLock()
    {
        InAppProducts inApp = InAppProducts.instance;
        int index = 0;
        int maxProductsCount = this.__products.Count;
        foreach (KeyValuePair<int, GameObject> item in this._items)
        {
            if (int.TryParse(item.Value.tag, out index) && inApp.GetUnlock(this.__products[index]) && this._boxData.ContainsKey(item.Value.name))
            {
                Destroy(this._boxData[item.Value.name].lockItem);
            }
        }

        GlobalSingletonBehaviour<AppState>.instance.uiViewMode = MageAppUIViewMode.None;
    }

    /// <summary>
    /// Adds a lock clone under each box whose pack product is not unlocked. The clone takes the
    /// template's name so CollectBoxData can find it by name.
    /// </summary>
    void CreateLock()
    {
        InAppProducts inApp = InAppProducts.instance;
        int index = 0;
        int maxProductsCount = this.__products.Count;
        foreach (KeyValuePair<int, GameObject> item in this._items)
        {
            if (int.TryParse(item.Value.tag, out index) && !inApp.GetUnlock(this.__products[index]))
            {
                var lockObj = Instantiate(this.lockItem, Vector3.zero, Quaternion.identity);
                if (lockObj)
                {
                    lockObj.name = this.lockItem.name;
                    lockObj.transform.parent = item.Value.transform;
                    lockObj.transform.localPosition = this.lockItem.transform.localPosition;
                    lockObj.transform.localRotation = this.lockItem.transform.localRotation;
                }
            }
        }
    }

	/// <summary>
	/// Rebuilds the per-box cache from scratch. The character is the MiniItemController child or,
	/// for promo boxes, the PromoAnimationBehaviour child. The first child becomes the render box,
	/// and the lock is found by name. Box names must be unique, since Dictionary.Add rejects
	/// duplicates.
	/// </summary>
	void CollectBoxData()
	{
		this._boxData = new Dictionary<string, BoxDataHolder>();
		foreach (KeyValuePair<int, GameObject> item in this._items)
		{
			BoxDataHolder box;
			box = new BoxDataHolder();
			if (!item.Value.GetComponentInChildren<MiniItemController>())
			{
				box.character = item.Value.GetComponentInChildren<PromoAnimationBehaviour>().gameObject;
			}

			else
			{
				box.character = item.Value.GetComponentInChildren<MiniItemController>().gameObject;
			}

			box.renderBox = item.Value.transform.GetChild(0).gameObject;
			box.lockItem = MgUnityExtension.FindChild(item.Value, this.lockItem.name);
			this._boxData.Add(item.Value.name, box);
		}

	}

    void OnUnLockProducts()
    {
        GameObject instanceObj;
        int index = 0;
        InAppProducts inApp = InAppProducts.instance;
        // Full ownership means either all four colour products or AllPack is unlocked. In that
        // case the back button is reset and the get-full button hidden.
        if ((InAppProducts.instance.GetUnlock("Red") && InAppProducts.instance.GetUnlock("Orange") && InAppProducts.instance.GetUnlock("Green") &&
                InAppProducts.instance.GetUnlock("Purple")) || inApp.GetUnlock("AllPack"))
        {
            GameObject backBtn = GameObject.Find("btns_gallery");
            GameObject getFullBtn = GameObject.Find("button_GetFull");
            if (backBtn && getFullBtn)
            {
                backBtn.transform.localPosition = Vector3.zero;
                backBtn.transform.localScale = Vector3.one;
                getFullBtn.SetActive(false);
            }
        }
        else
        {
            // Otherwise locks are parented to the source box templates themselves, so boxes cloned
            // from them afterwards already carry a lock. Tags outside the product list are
            // skipped.
            foreach (GameObject item in this.sourceBoxes)
            {
                if (int.TryParse(item.tag, out index))
                {
                    if (index < 0 || index >= this.__products.Count)
                    {
                        continue;
                    }

                    if (!inApp.GetUnlock(this.__products[index]))
                    {
                        instanceObj = Instantiate(this.lockItem, Vector3.zero, Quaternion.identity);
                        if (instanceObj)
                        {
                            instanceObj.name = this.lockItem.name;
                            instanceObj.transform.parent = item.transform;
                            instanceObj.transform.localPosition = this.lockItem.transform.localPosition;
                            instanceObj.transform.localRotation = this.lockItem.transform.localRotation;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Runs after a purchase view closes or a purchase succeeds. On full ownership it fades out
    /// and, one second later, resets the back button and fades back in. Locks for unlocked packs
    /// are removed in every case.
    /// </summary>
    void OnUnlockProduct(bool productRefreshed)
    {
        if (productRefreshed == false)
        {
            return;
        }

        List<string> productNameAr = InAppProducts.instance.GetAllBoughtProductNames(true);
        if ((InAppProducts.instance.GetUnlock("Red") && InAppProducts.instance.GetUnlock("Orange") && InAppProducts.instance.GetUnlock("Green") &&
                InAppProducts.instance.GetUnlock("Purple")) || InAppProducts.instance.GetUnlock("AllPack"))
        {
            Fading.instance.BeginFade(1);
            const float delay = 1f;
            System.Action act = () =>
			{
				GameObject backBtn = GameObject.Find("btns_gallery");
				if (backBtn)
				{
					backBtn.transform.localPosition = Vector3.zero;
					backBtn.transform.localScale = Vector3.one;
				}

				Fading.instance.BeginFade(-1);
			};
            this.StartCoroutine(MgCoroutineHelper.WaitThenCallback(delay, act));
        }

        this.DestroyLock();
    }

    /// <summary>
    /// Opens the get-full view by invoking DependencyTouch on the button, if the button exists.
    /// </summary>
    private void ShowBannerInApp()
    {
        GameObject inAppTmp = GameObject.Find("button_GetFull");
        if (inAppTmp)
        {
            inAppTmp.GetComponent<GetFullBtn>().Invoke("DependencyTouch", 0f);
        }
    }

    /// <summary>
    /// Decides from PlayerPrefs counters and timestamps whether to show a banner on entering the
    /// gallery. The checks run only when "FerstInit" holds 0 and the device is online. OnDestroy
    /// deletes that key, and an absent key reads as 1.
    /// </summary>
    private void BannerChecker()
    {
        float lastPlayTime = PlayerPrefs.GetFloat("LastTime", 0);
        bool isBannerCross = false;

        if (PlayerPrefs.GetInt("FerstInit", 1) == 0 && Application.internetReachability != NetworkReachability.NotReachable)
        {
            bool fullGame = InAppProducts.instance.GetUnlock("AllPack");

            // Paid apps, and lite apps with AllPack, show the cross banner when the timer is due
            // or a counter is 0. A stored -1 disables the time and drawing checks. The keys are
            // deleted afterwards.
            if (AppSettings.instance.appInfo.activeAppType == MageAppType.paid || (AppSettings.instance.appInfo.activeAppType == MageAppType.lite && fullGame == true))
            {
                isBannerCross = false;

                if (PlayerPrefs.GetFloat("timeBannerCross") != -1 &&
                        (PlayerPrefs.GetFloat("timeBannerCross") - lastPlayTime - Time.time <= 0))
                {
                    isBannerCross = true;
                }
                else if (PlayerPrefs.GetFloat("arrowBannerCross") == 0)
                {
                    isBannerCross = true;
                }
                else if (PlayerPrefs.GetFloat("drawingBannerCross") != -1 && PlayerPrefs.GetFloat("drawingBannerCross") == 0)
                {
                    isBannerCross = true;
                }

                if (isBannerCross == true)
                {
                    const float delay = 0.3f;

                    this.StartCoroutine(MgCoroutineHelper.WaitThenCallback(delay, () =>
                    {
                        PromoBannerCopy copy = GlobalSingletonBehaviour<CrossManager>.instance.GetInappBannerCopy();
                        if (copy == null && GlobalSingletonBehaviour<CrossManager>.instance.isInappBannerEnabled)
                        {
                            PlayerPrefs.DeleteKey("IsBannerCross");
                        }
                    }));
                    PlayerPrefs.DeleteKey("timeBannerCross");
                    PlayerPrefs.DeleteKey("arrowBannerCross");
                    PlayerPrefs.DeleteKey("drawingBannerCross");
                }
            }

            // Free or lite apps where nothing has been bought show the in-app banner. It appears
            // when Time.time passes the stored check time plus the interval, or when a counter
            // reaches its limit.
            if (AppSettings.instance.appInfo.activeAppType == MageAppType.free || AppSettings.instance.appInfo.activeAppType == MageAppType.lite)
            {
                if (fullGame == false)
                {
                    bool somebodyBuyProduct = InAppProducts.instance.GetUnlock("Red") || InAppProducts.instance.GetUnlock("Orange") ||
                                              InAppProducts.instance.GetUnlock("Green") || InAppProducts.instance.GetUnlock("Purple");
                    if (somebodyBuyProduct == false)
                    {
                        isBannerCross = false;

                        float timeBan = PlayerPrefs.GetFloat("timeBannerInAppCh", 0);

                        if (PlayerPrefs.GetFloat("timeBannerInApp") != -1 && (Time.time >= (timeBan + PlayerPrefs.GetFloat("timeBannerInApp"))))
                        {
                            isBannerCross = true;
                        }

                        if (PlayerPrefs.GetFloat("arrowBannerInApp") != -1 && PlayerPrefs.GetFloat("arrowInAppBanCh") >= PlayerPrefs.GetFloat("arrowBannerInApp", 0))
                        {
                            isBannerCross = true;
                        }
                        else if (PlayerPrefs.GetFloat("drawingBannerInApp") != -1 && PlayerPrefs.GetFloat("drawingInAppBanCh") >= PlayerPrefs.GetFloat("drawingBannerInApp", 0))
                        {
                            isBannerCross = true;
                        }

                        /// Banner InApp
                        if (isBannerCross == true)
                        {
                            GameObject inAppTmp = GameObject.Find("button_GetFull");
                            if (inAppTmp)
                            {
                                inAppTmp.GetComponent<GetFullBtn>().Invoke("DependencyTouch", 0f);
                            }

                            // Restarts the interval from now and zeroes both counters, so the
                            // banner is not shown again straight away.
                            PlayerPrefs.SetFloat("timeBannerInAppCh", Time.time);
                            PlayerPrefs.SetFloat("arrowInAppBanCh", 0);
                            PlayerPrefs.SetFloat("drawingInAppBanCh", 0);
                        }
                    }
                }
            }
        }
        else
        {
            // When the checks are skipped, the stored check time is moved back by "LastTime".
            float timeBan = PlayerPrefs.GetFloat("timeBannerInAppCh", 0);
            PlayerPrefs.SetFloat("timeBannerInAppCh", timeBan - PlayerPrefs.GetFloat("LastTime", 0f));
        }

        // Every third visit, counted by "CountPers", with no banner shown, the counter resets and
        // the main voice plays.
        if (PlayerPrefs.GetInt("CountPers", 0) == 3 && isBannerCross == false && PlayerPrefs.GetInt("FerstInit", 1) == 0)
        {
            PlayerPrefs.SetInt("CountPers", 0);
            MonoSingleton<MainVoiceController>.Instance.PlayAfterSceneReload();
        }
    }

    /// <summary>
    /// Fades out and, after 0.9 s, closes the info view through its CloseUIView and loads build
    /// scene index 2. The clone named for the app type must exist when the delay ends.
    /// </summary>
    void DoAfterClear()
    {
        Fading.instance.BeginFade(1);
        const float delay = 0.9f;
        System.Action action = () =>
            {
                GameObject infoView;
                if (AppSettings.instance.appInfo.activeAppType == MageAppType.paid || AppSettings.instance.appInfo.activeAppType == MageAppType.lite)
                {
                    infoView = GameObject.Find("infoUIView(Clone)");
                }
                else
                {
                    infoView = GameObject.Find("infoUIViewLite(Clone)");
                }

                infoView.GetComponentInChildren<CloseUIView>().Invoke("DoTouch", 0f);
                SceneManager.LoadScene(2);
            };
        this.StartCoroutine(MgCoroutineHelper.WaitThenCallback(delay, action));
    }

    void LoadPromo()
    {
        // "PromoPosition" holds one comma-separated flag per pack. Each entry that is not "0"
        // receives the next icon copy in order. For example, "0,1,0,1,0" with three copies gives
        // copy 0 to pack 1 and copy 1 to pack 3.
        string[] existPackArray = PlayerPrefs.GetString("PromoPosition", "0,0,0,0,0").Split(',');
        List<PromoIconCopy> copies = GlobalSingletonBehaviour<CrossManager>.instance.GetIconCopiesForCurrentLanguage();
        if (copies == null || copies.Count() == 0)
        {
            return;
        }

        int index = 0;
        for (int i = 0; i < existPackArray.Count(); i++)
        {
            if (existPackArray[i] == "0")
            {
                continue;
            }

            if (copies.Count() < index)
            {
                break;
            }

            // Stops once the copies run out, so later flagged packs get no promo box.
            if (copies.Count() <= index)
            {
                break;
            }

            if (copies[index] != null)
            {
                this.AddCrossItem(i, copies[index]);
                index++;
            }
        }
    }

    /// <summary>
    /// Removes every promo box and its icons, tells CrossManager the language changed, and reloads
    /// the promos for the new language. With _islangChanged set, each add or remove refreshes the
    /// layout at once.
    /// </summary>
    void OnAppLanguageChanged(LanguageChangedEventArgs args)
    {
        this._islangChanged = true;

        GlobalSingletonBehaviour<CrossManager>.instance.RemoveAllActiveIcons();

        for (int i = 0; i < this._crossPack.Count; i++)
        {
            this.RemoveCrossItem(this._crossPack[i]);
        }

        this._crossPack.Clear();

        GlobalSingletonBehaviour<CrossManager>.instance.ChangedLanguage();
        this.LoadPromo();
        // The promo boxes were made anew, so their characters and locks are collected again.
        this.CollectBoxData();
    }

    /// <summary>
    /// Leaves _minKey and _maxKey unchanged when there are no boxes.
    /// </summary>
    void MaxMinKeys()
    {
        if (this._items == null)
        {
            return;
        }

        if (this._items.Count == 0)
        {
            return;
        }

        foreach (KeyValuePair<int, GameObject> item in this._items)
        {
            this._minKey = this._maxKey = item.Key;
            break;
        }

        //INIT _maxKey & min key
        foreach (KeyValuePair<int, GameObject> item in this._items)
        {
            if (item.Key > this._maxKey)
            {
                this._maxKey = item.Key;
            }

            if (item.Key < this._minKey)
            {
                this._minKey = item.Key;
            }
        }
    }

    /// <summary>
    /// Inserts a promo box right after the last box of pack. That last box is the pack box whose
    /// right neighbour, or for the highest key the lowest-keyed box since the gallery wraps, has a
    /// different tag. Boxes to its right move one width further right and are re-keyed, and the
    /// loop length grows by one width.
    /// </summary>
    void AddCrossItem(int pack, PromoIconCopy cross)
    {
        this.MaxMinKeys();
        if (this._items == null)
        {
            return;
        }

        foreach (KeyValuePair<int, GameObject> item in this._items)
        {
            if (item.Value == null)
            {
                continue;
            }

            if (item.Value.tag == pack.ToString())
            {
                bool nextInSamePack = false;
                var isLastKey = (item.Key == this._maxKey);
                if (!isLastKey)
                {
                    // Assumes the keys are evenly spaced by _itemWFull, so the right neighbour's
                    // key always exists.
                    nextInSamePack = this._items[item.Key + (int)this._itemWFull].tag == pack.ToString();
                }
                else
                {
                    nextInSamePack = this._items[this._minKey].tag == pack.ToString();
                }

                if (!nextInSamePack)
                {
                    /////// CREATE ADS
                    var newObj = Instantiate(this.sourceBoxes[pack]);
                    var newObjLockItem = MgUnityExtension.FindChild(newObj, this.lockItem.name);
                    if (newObjLockItem)
                    {
                        Destroy(newObjLockItem);
                    }

                    Bounds objBounds = CrossUtils.GetRendBounds(newObj.transform.gameObject);

                    var promoBox = Instantiate(this.newAdsPromo);
                    promoBox.transform.parent = newObj.transform;
                    promoBox.transform.localPosition = new Vector3(0f, -297f, -10f);
                    promoBox.transform.localScale = new Vector3(0.8862f, 0.8860f, 1f);
                    cross.SetParent(newObj.transform, new Vector3(0f, 60f, -5f), Vector3.one * 0.83f);

                    this._crossPack.Add(pack);
                    newObj.transform.parent = this.transform;
                    newObj.transform.position = item.Value.transform.position + (Vector3.right * this._itemWFull);

                    // Appending after the highest key needs no re-keying.
                    if (isLastKey)
                    {
                        this._items.Add(this._maxKey + (int)this._itemWFull, newObj);
                    }
                    else
                    {
                        //Sorted insert!

                        SortedDictionary<int, GameObject> tmpBox = new SortedDictionary<int, GameObject>();
                        foreach (KeyValuePair<int, GameObject> tmpBoxData in this._items)
                        {
                            if (tmpBoxData.Key <= item.Key)
                            {
                                tmpBox.Add(tmpBoxData.Key, tmpBoxData.Value);
                            }
                            else
                            {
                                tmpBox.Add(tmpBoxData.Key + (int)this._itemWFull, tmpBoxData.Value);
                                tmpBoxData.Value.transform.position = tmpBoxData.Value.transform.position + (Vector3.right * this._itemWFull);
                            }
                        }

                        tmpBox.Add(item.Key + (int)this._itemWFull, newObj);
                        this._items = tmpBox;
                    }

                    // Both the length and the wrap distance grow, so wrapping still moves a box
                    // exactly one full loop.
                    this.__galleryLength += this._itemWFull;
                    //recalc _galleryShif
                    this.__galleryShift += (int)this._itemWFull;
                    break;
                }
            }
        }

        if (this._islangChanged)
        {
            this.UpdateItemInGallery();
        }
    }

    /// <summary>
    /// Removes the last box tagged pack, found the same way AddCrossItem finds its insertion point.
    /// After an AddCrossItem for that pack, this is the promo box. Later boxes shift one width left
    /// and are re-keyed, and the loop shrinks by one width.
    /// </summary>
    void RemoveCrossItem(int pack)
    {
        this.MaxMinKeys();

        foreach (KeyValuePair<int, GameObject> item in this._items)
        {
            if (item.Value.tag == pack.ToString())
            {
                bool nextInSamePack = false;
                var isLastKey = (item.Key == this._maxKey);
                if (!isLastKey)
                {
                    nextInSamePack = this._items[item.Key + (int)this._itemWFull].tag == pack.ToString();
                }
                else
                {
                    nextInSamePack = this._items[this._minKey].tag == pack.ToString();
                }

                if (!nextInSamePack)
                {
                    int posX = item.Key;
                    SortedDictionary<int, GameObject> tmpBox = new SortedDictionary<int, GameObject>();
                    foreach (KeyValuePair<int, GameObject> tmpBoxData in this._items)
                    {
                        // The removed key itself is left out of the rebuilt map.
                        if (tmpBoxData.Key < posX)
                        {
                            tmpBox.Add(tmpBoxData.Key, tmpBoxData.Value);
                        }
                        else
                        {
                            if (tmpBoxData.Key > posX)
                            {
                                tmpBox.Add(tmpBoxData.Key - (int)this._itemWFull, tmpBoxData.Value);
                                tmpBoxData.Value.transform.position = tmpBoxData.Value.transform.position - (Vector3.right * this._itemWFull);
                            }
                        }
                    }

                    // Unity's Destroy takes effect at the end of the frame, after the map has
                    // already dropped the box.
                    Destroy(this._items[posX]);
                    this._items = tmpBox;

                    this.__galleryLength -= this._itemWFull;
                    //recalc _galleryShif
                    this.__galleryShift -= (int)this._itemWFull;
                    break;
                }
            }
        }

        if (this._islangChanged)
        {
            this.UpdateItemInGallery();
        }
    }

    /// <summary>
    /// Registers the IAP and menu listeners and the language handler, then runs the banner check.
    /// Pack clicks are accepted only after a 3-second delay, so MiniOnClickPack events sent earlier
    /// are not handled.
    /// </summary>
    protected override void Awake()
    {
        if (!instance)
        {
            instance = this;
        }

        base.Awake();

        if (AppSettings.instance.appInfo.activeAppType == MageAppType.paid)
        {
            GlobalSingletonBehaviour<CrossManager>.instance.RegisterInappPurchase("AllPack");
        }

        Messenger.AddListener<bool>("mg_iapUIViewAfterClose", this.OnUnlockProduct);
        Messenger.AddListener("DoClearMenu", this.DoAfterClear);
        Messenger.AddListener<IAPAction, string, bool, string>("mg_iapActionComplete", this.OnActionComplete);
        Messenger.AddListener<bool, string, bool, string>("mg_iapIdleRestored", this.OnIdleRestored);

        // The product list must be loaded before any lock or purchase code indexes it by pack tag.
        this.__products = InAppProducts.instance.GetAllProductNames(true);

        this.StartCoroutine(MgCoroutineHelper.WaitThenCallback(3, () =>
        {
            Messenger.AddListener<int, int>("MiniOnClickPack", this.OnPackTap);
		}));

        GlobalSingletonBehaviour<AppState>.instance.AppLanguageChanged += this.OnAppLanguageChanged;

        OpenUIViewPromo.lockPromoTouches = true;

        Input.multiTouchEnabled = true;
        this.BannerChecker();
    }

    /// <summary>
    /// Builds the gallery in a fixed order. Sizes come first, then boxes, locks and promo boxes.
    /// Next the recognizers are added, the first active box is picked, the saved position is
    /// restored and the idle loop starts. The box cache is collected last so that promo boxes are
    /// included.
    /// </summary>
    void Start()
    {
        Application.targetFrameRate = 60;

        //add full version test
        this._iapEnable = AppSettings.instance.iap.enabled;
        GameObject backBtn = GameObject.Find("btns_gallery");
        GameObject getFullBtn = GameObject.Find("button_GetFull");

        if (AppSettings.instance.appInfo.activeAppType == MageAppType.paid)
        {
            if (backBtn && getFullBtn)
            {
                backBtn.transform.localPosition = Vector3.zero;
                backBtn.transform.localScale = Vector3.one;
                getFullBtn.SetActive(false);
            }
        }

        this._appState = GlobalSingletonBehaviour<AppState>.instance;
        this.__recalcRange = true;

        __hInstance = this;
        const int defaultPackIndex = 0;
        int startPack = PlayerPrefs.GetInt("MG_packIdx", defaultPackIndex);
        this._itemIndex = PlayerPrefs.GetInt("MG_boxIdx", 0);

        if (this.workCamera == null)
        {
            this.workCamera = Camera.main;
        }

        // The ray length covers the whole camera depth plus a margin of 1000.
        this._colliderDistance += this.workCamera.farClipPlane;

        if (this.uiContainer == null)
        {
            this.uiContainer = MgUnityExtension.FindChild(this.workCamera.gameObject, "UIContainer");
        }

        if (this.tkIgnoreBounds == null || this.tkIgnoreBounds.Length < 1)
        {
            this.tkIgnoreBounds = GameObject.FindGameObjectsWithTag("TKIgnoreBound");
        }

        if (this.tkIgnoreBounds == null)
        {
            this.tkIgnoreBounds = new GameObject[0];
        }

        MageAppAspectRatio aspect = this._appState.aspect;

        if (!this.ItemDistanceByAspect.ContainsKey(aspect))
        {
            aspect = MageAppAspectRatio.AspectOthers;
        }

        this._itemDistance = this.ItemDistanceByAspect[aspect];

        // Truncating the width keeps _itemWFull whole. For example, a width of 412.7 becomes 412,
        // giving 412 + 240 = 652.
        Bounds boxBounds = this.sourceBoxes[0].GetComponentInChildren<Renderer>().bounds;
        this._itemW = (int)boxBounds.size.x;
        this._itemWFull = this._itemW + (int)this._itemDistance;
        this._galerryH = boxBounds.size.y + 64f;

        this._galleryBounds = new Bounds(boxBounds.center, new Vector3(3 * this._itemWFull, this._galerryH, 0f));

        // Converts world units to pixels for the orthographic camera's visible width and height.
        this._multiplyUnits = new Vector2(Screen.width / (2f * this.workCamera.orthographicSize * this.workCamera.aspect), Screen.height / (2f * this.workCamera.orthographicSize));

        this._items = new SortedDictionary<int, GameObject>();

        GameObject mainScene = GameObject.Find("MainSceneObject");

        // The inspector value is overwritten by the number of children under MainSceneObject.
        this.countDraft = mainScene.transform.childCount;
        this.__galleryLength = this._itemWFull * (this.countDraft - 1);
        // The wrap distance equals the full loop. For example, 30 boxes at 652 give 19560.
        this.__galleryShift = (int)this._itemWFull * this.countDraft;
        Vector3 tmpPos = Vector3.zero;
        // Centres the row on x 0. For example, 30 boxes at 652 start at -15 * 652 = -9780. Integer
        // division means 7 boxes start three widths left.
        tmpPos.x = -(this.countDraft / 2) * this._itemWFull;
        for (int index = 0; index < this.countDraft; index++)
        {
            var item = mainScene.transform.GetChild(index).gameObject;

            int tmpPack = item.GetComponent<MiniItemController>().packIndex;
            // A pack outside 0 to 4 is treated as pack 0.
            if (tmpPack < 0 || tmpPack > packCount - 1)
                tmpPack = 0;

            var newObj = Instantiate(this.sourceBoxes[tmpPack], Vector3.zero, Quaternion.identity);
            // Appending the loop index gives each box a unique name, which _boxData relies on.
            newObj.name = this.sourceBoxes[tmpPack].name + index.ToString();

            this._items.Add((int)tmpPos.x, newObj);

            //change newObj
            newObj.transform.parent = this.transform;
            newObj.transform.localPosition = tmpPos;
            tmpPos.x += this._itemWFull;

            GameObject instanObject = Instantiate(item, Vector3.zero, Quaternion.identity);
            instanObject.transform.parent = newObj.transform;
            instanObject.transform.localPosition = Vector3.zero;
            MiniItemController mic = instanObject.GetComponent<MiniItemController>();
            // The clone keeps a reference to the scene object it was copied from, along with its
            // clamped pack.
            mic.source = item;
            mic.packIndex = tmpPack;

            // Looker components are removed from the gallery copies.
            foreach (Looker looker in instanObject.GetComponentsInChildren<Looker>(true))
            {
                DestroyObject(looker);
            }

            instanObject.SetActive(true);
        }

        // Locks must exist before LoadPromo, which strips them from promo clones, and before
        // CollectBoxData caches them.
        this.CreateLock();
        this.LoadPromo();

        this._lastTimeOfStartActScenario = Time.time;

        this.__firstClickToPack = true;
        this.AddRecognizers();
        this.UpdateItemInGallery();

        this.OnPackTap(startPack, this._itemIndex);
        StartCoroutine(this.AsyncRunActiveScenario());

        // Must follow LoadPromo so promo boxes are included, and must come before any tap or idle
        // broadcast reads _boxData.
        this.CollectBoxData();
    }

    /// <summary>
    /// Saves the active pack and item index, which Start reads back to restore the gallery
    /// position. It needs _boxData to contain the active box.
    /// </summary>
    private void OnDisable()
    {
        if (this._activeItem != null)
        {
            GameObject character;
			character = this._boxData[this._activeItem.name].character;
            if (!int.TryParse(character.name[2].ToString(), out this._itemIndex))
            {
                this._itemIndex = 0;
            }
        }
        else
        {
            this._itemIndex = 0;
        }

        PlayerPrefs.SetInt("MG_packIdx", this._packIndex);
        PlayerPrefs.SetInt("MG_boxIdx", this._itemIndex);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Each Messenger listener is removed only if its event is still in the table. The static
    /// handle and recognizers are cleared, and deleting "FerstInit" makes the next BannerChecker
    /// read the default 1.
    /// </summary>
    private void OnDestroy()
    {
        PlayerPrefs.DeleteKey("FerstInit");
        __hInstance = null;
        if (Messenger.eventTable.ContainsKey("mg_iapUIViewAfterClose"))
        {
            Messenger.RemoveListener<bool>("mg_iapUIViewAfterClose", this.OnUnlockProduct);
        }

        if (Messenger.eventTable.ContainsKey("DoClearMenu"))
        {
            Messenger.RemoveListener("DoClearMenu", this.DoAfterClear);
        }

        if (Messenger.eventTable.ContainsKey("mg_iapActionComplete"))
        {
            Messenger.RemoveListener<IAPAction, string, bool, string>("mg_iapActionComplete", this.OnActionComplete);
        }

        if (Messenger.eventTable.ContainsKey("mg_iapIdleRestored"))
        {
            Messenger.RemoveListener<bool, string, bool, string>("mg_iapIdleRestored", this.OnIdleRestored);
        }

        if (Messenger.eventTable.ContainsKey("MiniOnClickPack"))
        {
            Messenger.RemoveListener<int, int>("MiniOnClickPack", this.OnPackTap);
        }

        GlobalSingletonBehaviour<AppState>.instance.AppLanguageChanged -= this.OnAppLanguageChanged;

        this.RemoveRecognizers();
    }
}
