// Stand-in for TouchKit, an outside gesture library (not served by any registry), written from the
// callers here: recognizers fed each frame with the host's touches, recognizing taps, pans and
// touches that enter an area and swipes.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public enum TKGestureRecognizerState { Possible, Began, RecognizedAndStillRecognizing, FailedOrEnded, Recognized }

[Flags]
public enum TKSwipeDirection { Left = 1, Right = 2, Up = 4, Down = 8, Horizontal = Left | Right, Vertical = Up | Down, All = Horizontal | Vertical }

public struct TKRect
{
    public float x, y, width, height;
    public TKRect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    public TKRect(float width, float height, Vector2 center) : this(center.x - width / 2f, center.y - height / 2f, width, height) { }
    public bool contains(Vector2 point) { return point.x >= x && point.x <= x + width && point.y >= y && point.y <= y + height; }
}

public abstract class TKAbstractGestureRecognizer
{
    public bool enabled = true;
    public TKRect? boundaryFrame;
    public TKGestureRecognizerState state = TKGestureRecognizerState.Possible;
    protected readonly List<Touch> _trackingTouches = new List<Touch>();
    Vector2 _lastLocation;

    // The centre of the touches followed, or where the last one was.
    public Vector2 touchLocation()
    {
        if (_trackingTouches.Count == 0) return _lastLocation;
        var sum = Vector2.zero;
        foreach (var t in _trackingTouches) sum += t.position;
        return _lastLocation = sum / _trackingTouches.Count;
    }

    internal void Process(Touch[] touches)
    {
        foreach (var t in touches)
        {
            int i = _trackingTouches.FindIndex(x => x.fingerId == t.fingerId);
            if (t.phase == TouchPhase.Began)
            {
                if (!enabled || (boundaryFrame.HasValue && !boundaryFrame.Value.contains(t.position))) continue;
                _trackingTouches.Add(t);
                touchLocation();
                TouchBegan(t);
            }
            else if (i >= 0)
            {
                _trackingTouches[i] = t;
                if (t.phase == TouchPhase.Moved) { touchLocation(); TouchMoved(); }
                else if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled)
                {
                    touchLocation();
                    TouchEnded();
                    _trackingTouches.RemoveAll(x => x.fingerId == t.fingerId);
                }
            }
        }
    }

    protected static float PixelsPerCm { get { return TouchKit.instance.ScreenPixelsPerCm; } }
    protected float _startTime;
    protected Vector2 _startPoint;

    // By default a lone finger begins the gesture, where and when it touches.
    protected virtual void TouchBegan(Touch touch)
    {
        if (_trackingTouches.Count > 1) return;
        state = TKGestureRecognizerState.Began;
        _startTime = Time.time;
        _startPoint = touch.position;
    }
    protected virtual void TouchMoved() { }
    protected abstract void TouchEnded();
}

// A short touch that stays put; recognized when its last finger lifts.
public class TKTapRecognizer : TKAbstractGestureRecognizer
{
    public event Action<TKTapRecognizer> gestureRecognizedEvent;
    readonly float _maxDuration, _maxMovementCm;

    public TKTapRecognizer(float maxDurationForTapConsideration = 0.5f, float maxDeltaMovementForTapConsiderationCm = 1f)
    {
        _maxDuration = maxDurationForTapConsideration;
        _maxMovementCm = maxDeltaMovementForTapConsiderationCm;
    }

    protected override void TouchMoved()
    {
        if (Vector2.Distance(touchLocation(), _startPoint) > _maxMovementCm * PixelsPerCm) state = TKGestureRecognizerState.FailedOrEnded;
    }

    protected override void TouchEnded()
    {
        if (_trackingTouches.Count > 1) return;
        if (state == TKGestureRecognizerState.Began && Time.time - _startTime <= _maxDuration)
        {
            state = TKGestureRecognizerState.Recognized;
            gestureRecognizedEvent?.Invoke(this);
        }
        state = TKGestureRecognizerState.Possible;
    }
}

// Fingers moving together: recognized once they travel minPanDistanceCm, reported on each move,
// completed when fewer than minimumNumberOfTouches remain.
public class TKPanRecognizer : TKAbstractGestureRecognizer
{
    public event Action<TKPanRecognizer> gestureRecognizedEvent;
    public event Action<TKPanRecognizer> gestureCompleteEvent;
    public int minimumNumberOfTouches = 1;
    public int maximumNumberOfTouches = 2;
    public Vector2 deltaTranslation;
    readonly float _minPanDistanceCm;
    Vector2 _previous;

    public TKPanRecognizer(float minPanDistanceCm = 0.5f) { _minPanDistanceCm = minPanDistanceCm; }


    protected override void TouchBegan(Touch touch)
    {
        if (_trackingTouches.Count > maximumNumberOfTouches) { _trackingTouches.Remove(touch); return; }
        _startPoint = _previous = touchLocation();
        deltaTranslation = Vector2.zero;
    }

    protected override void TouchMoved()
    {
        if (_trackingTouches.Count < minimumNumberOfTouches) return;
        var location = touchLocation();
        deltaTranslation = location - _previous;
        _previous = location;
        if (state != TKGestureRecognizerState.RecognizedAndStillRecognizing)
        {
            if (Vector2.Distance(location, _startPoint) < _minPanDistanceCm * PixelsPerCm) return;
            state = TKGestureRecognizerState.RecognizedAndStillRecognizing;
        }
        gestureRecognizedEvent?.Invoke(this);
    }

    protected override void TouchEnded()
    {
        if (_trackingTouches.Count - 1 >= minimumNumberOfTouches) return;
        if (state == TKGestureRecognizerState.RecognizedAndStillRecognizing)
        {
            state = TKGestureRecognizerState.FailedOrEnded;
            gestureCompleteEvent?.Invoke(this);
        }
        state = TKGestureRecognizerState.Possible;
    }
}

// Tells when a touch starts inside its frame and when that touch ends.
public class TKAnyTouchRecognizer : TKAbstractGestureRecognizer
{
    /// <summary>
    /// A touch that begins outside the frame is never followed here, and moving out of the frame
    /// raises nothing; in TouchKit, onEnteredEvent also fires when a touch moves into the frame and
    /// onExitedEvent when it moves out.
    /// </summary>
    public event Action<TKAnyTouchRecognizer> onEnteredEvent;
    public event Action<TKAnyTouchRecognizer> onExitedEvent;

    public TKAnyTouchRecognizer(TKRect frame) { boundaryFrame = frame; }

    protected override void TouchBegan(Touch touch)
    {
        if (_trackingTouches.Count > 1) return;
        state = TKGestureRecognizerState.RecognizedAndStillRecognizing;
        onEnteredEvent?.Invoke(this);
    }

    protected override void TouchEnded()
    {
        if (_trackingTouches.Count > 1) return;
        state = TKGestureRecognizerState.FailedOrEnded;
        onExitedEvent?.Invoke(this);
        state = TKGestureRecognizerState.Possible;
    }
}

// One finger moving at least minimumDistanceCm in an allowed direction, straying at most
// allowedVarianceCm across it, within timeToSwipe seconds; recognized while it moves, with its speed
// in cm per second.
public class TKSwipeRecognizer : TKAbstractGestureRecognizer
{
    const float timeToSwipe = 0.5f;
    public event Action<TKSwipeRecognizer> gestureRecognizedEvent;
    public TKSwipeDirection completedSwipeDirection;
    public float swipeVelocity;
    readonly TKSwipeDirection _direction;
    readonly float _minimumDistanceCm, _allowedVarianceCm;

    public TKSwipeRecognizer(TKSwipeDirection direction, float minimumDistanceCm = 2f, float allowedVarianceCm = 1.5f)
    {
        _direction = direction;
        _minimumDistanceCm = minimumDistanceCm;
        _allowedVarianceCm = allowedVarianceCm;
    }

    protected override void TouchMoved()
    {
        if (state != TKGestureRecognizerState.Began) return;
        var move = (touchLocation() - _startPoint) / PixelsPerCm;
        float along = Mathf.Max(Mathf.Abs(move.x), Mathf.Abs(move.y)), across = Mathf.Min(Mathf.Abs(move.x), Mathf.Abs(move.y));
        float time = Mathf.Max(Time.time - _startTime, Time.deltaTime);
        var direction = Mathf.Abs(move.x) >= Mathf.Abs(move.y) ? (move.x < 0f ? TKSwipeDirection.Left : TKSwipeDirection.Right) : (move.y < 0f ? TKSwipeDirection.Down : TKSwipeDirection.Up);
        if (across > _allowedVarianceCm || time > timeToSwipe) state = TKGestureRecognizerState.FailedOrEnded;
        else if (along >= _minimumDistanceCm && (_direction & direction) != 0)
        {
            completedSwipeDirection = direction;
            swipeVelocity = along / time;
            state = TKGestureRecognizerState.Recognized;
            gestureRecognizedEvent?.Invoke(this);
        }
    }

    protected override void TouchEnded()
    {
        if (_trackingTouches.Count <= 1) state = TKGestureRecognizerState.Possible;
    }
}

// The library's object: it keeps the recognizers and feeds them the touches every frame.
public class TouchKit : MonoBehaviour
{
    static TouchKit _instance;
    readonly List<TKAbstractGestureRecognizer> _recognizers = new List<TKAbstractGestureRecognizer>();

    public static TouchKit instance
    {
        get
        {
            if (_instance == null)
            {
                var go = new GameObject("TouchKit");
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<TouchKit>();
            }
            return _instance;
        }
    }

    /// <summary>
    /// When Screen.dpi is 0 this is 0 here, so every centimetre threshold becomes 0 pixels and a
    /// swipe's move is divided by 0; TouchKit falls back to a default dpi in that case.
    /// </summary>
    public float ScreenPixelsPerCm { get { return Screen.dpi / 2.54f; } }

    // World units per screen pixel of the main camera.
    public Vector2 pixelsToUnityUnitsMultiplier
    {
        get
        {
            var cam = Camera.main;
            return cam == null ? Vector2.one : new Vector2(2f * cam.orthographicSize * cam.aspect / Screen.width, 2f * cam.orthographicSize / Screen.height);
        }
    }

    public static void addGestureRecognizer(TKAbstractGestureRecognizer recognizer)
    {
        if (!instance._recognizers.Contains(recognizer)) instance._recognizers.Add(recognizer);
    }

    public static void removeGestureRecognizer(TKAbstractGestureRecognizer recognizer) { instance._recognizers.Remove(recognizer); }

    public static void enabledGestureRecognizers(bool enabled)
    {
        foreach (var r in instance._recognizers) r.enabled = enabled;
    }

    void Update()
    {
        // Only Input.touches feed the recognizers here; TouchKit can also turn the mouse into
        // touches when simulateTouches is on.
        var touches = Input.touches;
        foreach (var r in _recognizers.ToArray()) if (r.enabled && _recognizers.Contains(r)) r.Process(touches);
    }
}
