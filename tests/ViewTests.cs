/*
 * Drives UI views as a user would: a scene is built, buttons are placed at fixed world points, and
 * Host taps, key presses and timed runs move the app forward. The results are read from three
 * places: the children of the view container, the AppState flags, and _events. _events is an
 * ordered record of the Messenger view events that Listen subscribes to. The tests cover opening
 * and closing, a missing view, fades, the parental gate, the gated clear menu and the exit form.
 */
using System.Collections.Generic;
using DeviceStandIn;
using RENNOVIA;
using UnityEngine;
using Xunit;

public class ViewTests : HostTest
{
    /// <summary>
    /// Holds one entry per view event in the order received, written as the event name and then the
    /// mode, so assertions check both content and order.
    /// </summary>
    readonly List<string> _events = new List<string>();

    void Listen()
    {
        foreach (var e in new[] { MageAppUIViewEvent.BeforeCreateUIView, MageAppUIViewEvent.CancelCreateUIView, MageAppUIViewEvent.CloseUIView, MageAppUIViewEvent.AfterCloseUIView, MageAppUIViewEvent.breakCloseUIView })
        {
            var name = e;
            // Keeps only the text between the first and second dot of the event key, which gives
            // the bare names such as BeforeCreateUIView that the assertions compare against.
            Messenger.AddListener<MageAppUIViewMode>(name, m => _events.Add(name.Split('.')[1] + " " + m));
        }
        // ShowUIView also carries a success flag, so it needs its own two-argument listener.
        Messenger.AddListener<MageAppUIViewMode, bool>(MageAppUIViewEvent.ShowUIView, (m, ok) => _events.Add("ShowUIView " + m + " " + ok));
    }

    static OpenUIView OpenButton(bool fading = false, bool gate = false, string uri = "UI/infoUIView")
    {
        // The button is configured while inactive and switched on last, so the code that runs when
        // it is activated sees the final URI, mode, fade and gate settings.
        var button = Inactive<OpenUIView>("infoButton");
        button.transform.position = new Vector3(0f, -3f, 0f);
        // The collider at (0, -3) is what a tap at Screen(0f, -3f) hits.
        button.gameObject.AddComponent<BoxCollider>();
        button.uriUIView = uri;
        button.modeUIView = MageAppUIViewMode.DummyView;
        button.fading = fading;
        button.widgetSettings.parentalGate = gate;
        button.gameObject.SetActive(true);
        return button;
    }

    [Fact]
    public void AViewOpensUnderTheContainerAndClosesOnTapOrEsc()
    {
        var container = UIScene();
        Listen();
        OpenButton();
        Host.Tap(Screen(0f, -3f));
        var view = container.transform.GetChild(0);
        Assert.Equal("infoUIViewLite(Clone)", view.name);
        Assert.True(AppState.instance.isShowUIView);
        Assert.Equal(new[] { "BeforeCreateUIView DummyView", "ShowUIView DummyView True" }, _events);
        // A second tap while the view is open must not create a second view.
        Host.Tap(Screen(0f, -3f));
        Assert.Equal(1, container.transform.childCount);

        // The tap at (4, 3) closes the view, and the close events become entries 2 and 3 after the
        // two opening entries.
        Host.Tap(Screen(4f, 3f));
        Assert.Equal(0, container.transform.childCount);
        Assert.False(AppState.instance.isShowUIView);
        Assert.Equal(new[] { "CloseUIView DummyView", "AfterCloseUIView DummyView" }, _events.GetRange(2, 2));

        Host.Tap(Screen(0f, -3f));
        Host.KeyUp(KeyCode.Escape);
        Host.Frame();
        Host.Frame();
        Assert.Equal(0, container.transform.childCount);
        Assert.False(AppState.instance.isShowUIView);
    }

    [Fact]
    public void AMissingViewIsReportedAndUndoneAndAFadedOneWaitsForTheFader()
    {
        var container = UIScene();
        Listen();
        var missing = OpenButton(uri: "UI/none");
        Host.Tap(Screen(0f, -3f));
        Assert.Contains("ShowUIView DummyView False", _events);
        Assert.False(AppState.instance.isShowUIView);
        // Destroy takes effect only at the end of a frame, so a frame is run before the next
        // button is placed at the same point.
        Object.Destroy(missing.gameObject);
        Host.Frame();

        var button = OpenButton(fading: true);
        Host.Tap(Screen(0f, -3f));
        // During the fade the button refuses further taps, and the view appears only after the
        // fader has run.
        Assert.False(button.widgetSettings.canExecute);
        Assert.NotNull(GameObject.Find("_fvtAuto_MgScreenFader"));
        Assert.Equal(0, container.transform.childCount);
        Host.Run(0.8f);
        Assert.Equal(1, container.transform.childCount);
        Host.Run(1.6f);
        Assert.True(button.widgetSettings.canExecute);

        var close = container.GetComponentInChildren<CloseUIView>();
        close.fading = true;
        // A fading close locks widgets, and touching the close button while locked is reported as
        // breakCloseUIView instead of closing a second time.
        Host.Tap(Screen(4f, 3f));
        Assert.True(AppState.instance.lockWidgets);
        close.Touch();
        Assert.Contains("breakCloseUIView DummyView", _events);
        Host.Run(0.8f);
        Assert.False(AppState.instance.lockWidgets);
        Assert.Equal(0, container.transform.childCount);
        Host.Run(2f);
        // By this point the fader has faded back to fully transparent.
        Assert.Equal(0f, Object.FindObjectOfType<GUITexture>().color.a);
    }

    [Fact]
    public void ACancelledGateUndoesTheOpening()
    {
        var container = UIScene();
        Listen();
        OpenButton(gate: true);
        Host.Tap(Screen(0f, -3f));
        Assert.True(AppState.instance.isShowParentalGate);
        // This tap answers the gate with a cancel, so the view that was being created is dropped.
        Host.Tap(Screen(5f, 3.5f));
        Assert.Equal(0, container.transform.childCount);
        Assert.False(AppState.instance.isShowUIView);
        Assert.Contains("CancelCreateUIView DummyView", _events);
    }

    [Fact]
    public void TheClearMenuOpensOnlyBehindItsGate()
    {
        var container = UIScene();
        var menu = Inactive<OpenClearMenu>("clearButton");
        menu.transform.position = new Vector3(0f, -3f, 0f);
        menu.gameObject.AddComponent<BoxCollider>();
        menu.modeUIView = MageAppUIViewMode.DummyView;
        menu.widgetSettings.parentalGate = true;
        menu.gameObject.SetActive(true);
        Host.Tap(Screen(0f, -3f));
        Assert.True(AppState.instance.isShowParentalGate);
        Assert.Null(GameObject.Find("infoUIViewLite(Clone)"));
        PassGate();
        Assert.Equal("infoUIViewLite(Clone)", container.transform.GetChild(0).name);
        Assert.Contains("Analytics: OpenClearMenu {action=open}", Host.Log);
    }

    [Fact]
    public void TheExitFormClosesOrQuitsOnItsFirstAnswer()
    {
        UIScene();
        var form = Object.Instantiate(Resources.Load<GameObject>("UI/ExitFormUIView"));
        Host.Frame();
        // The form is instantiated directly, without a button, and it sets the DummyView bit in
        // the view mode by itself within one frame.
        Assert.True((AppState.instance.uiViewMode & MageAppUIViewMode.DummyView) != 0);
        Host.Tap(Screen(-2f, -2f));
        // The comparison uses Unity's overloaded equality, which treats a destroyed object as
        // null.
        Assert.True(form == null);
        Assert.Contains("Analytics: as_butExit_google {action=close}", Host.Log);
        Assert.Equal(MageAppUIViewMode.none, AppState.instance.uiViewMode);

        Object.Instantiate(Resources.Load<GameObject>("UI/ExitFormUIView"));
        Host.Frame();
        Host.Tap(Screen(2f, -2f));
        // After the quit answer, this tap on close must log nothing more, which the counts of one
        // exit and one close confirm.
        Host.Tap(Screen(-2f, -2f));
        Assert.True(Application.quitRequested);
        Assert.Equal(1, LogCount("{action=exit}"));
        Assert.Equal(1, LogCount("{action=close}"));
    }
}
