/*
 * Opens a view by loading a prefab from Resources and placing an instance under a container with
 * configured local position, rotation and scale. A touch sets this widget's mode bit in the shared
 * AppState.uiViewMode flags and broadcasts a before-create event. It can then pass through a
 * parental gate, whose cancel path clears the bit and broadcasts a cancel event. Creation happens
 * at once or after a fade-out. The bit is cleared again when a close event with the same mode
 * arrives; that listener is added in DoAwake and removed in DoDestroy.
 */
using UnityEngine;
using FullInspector;
using Mage.Effects;

/// <summary>
/// Виджет по клику открывает указанный UIView
/// </summary>
[DisallowMultipleComponent]
public class OpenUIView : ButtonWidget
{
    [InspectorHeader("Настройки создания UIView")]
    [InspectorName("UIContainer"), InspectorTooltip("Родительский объект для загружаемого префаба UIView")]
    [InspectorCategory("Action")]
    public GameObject UIContainer;
    [InspectorName("Auto Bind UIContainer"), InspectorCategory("Action")]
    public bool autoBindUIContainer = true;
    /// <summary>
    /// Путь к префабу UIView в Resources
    /// </summary>
    [InspectorCategory("Action")]
    public string uriUIView = "UI/infoUIView";
    [InspectorName("Position UIView"), InspectorCategory("Action"), InspectorTooltip("Относительно родительский объект UIContainer"), InspectorShowIf("isUIContainer")]
    public Vector3 positionUIView = Vector3.zero;
    [InspectorName("Scale UIView"), InspectorCategory("Action"), InspectorTooltip("Относительно родительский объект UIContainer"), InspectorShowIf("isUIContainer")]
    public Vector3 scaleUIView = Vector3.one;
    [InspectorName("Rotation UIView"), InspectorCategory("Action"), InspectorTooltip("Относительно родительский объект UIContainer"), InspectorShowIf("isUIContainer")]
    public Quaternion rotationUIView = Quaternion.identity;
    [InspectorCategory("Action"), InspectorComment(CommentType.None, "Режим отображения UIView")]
    public MageAppUIViewMode modeUIView;
	[InspectorCategory("Action"), InspectorComment(CommentType.None, "Эффект перехода")]
	public bool fading;
	[InspectorCategory("Action"), InspectorShowIf("fading")]
	public float fadingOutTime = 0.5f;
	[InspectorCategory("Action"), InspectorShowIf("fading")]
	public float fadingInTime = 0.5f;

    private GameObject _handleView;

    protected AppState _mageAppState;

    #region Properties

    /// <summary>
    /// The inspector uses this to decide whether to show the position, scale and rotation fields.
    /// </summary>
    private bool isUIContainer
    {
        get { return UIContainer != null || autoBindUIContainer; }
    }

    #endregion

    #region Private methods

    /// <summary>
    /// A loaded prefab is cached in _handleView. A null result is not cached, so the next call
    /// tries again.
    /// </summary>
    private GameObject GetHandleUIView()
    {
        if (_handleView != null) { return _handleView; }

        // For the free app type, loading tries up to three paths in order: first the path with the
        // free-type suffix, then the path plus "Lite", and last the plain path. With the default
        // value the last two are "UI/infoUIViewLite" and "UI/infoUIView".
        if (AppSettings.instance.appInfo.activeAppType == MageAppType.free)
        {
            _handleView = Resources.Load<GameObject>(uriUIView + MageAppType.free.ConvertToString());
            if (_handleView == null)
            {
                _handleView = Resources.Load<GameObject>(uriUIView + "Lite");
            }
            if (_handleView == null)
            {
                _handleView = Resources.Load<GameObject>(uriUIView);
            }
        }
        else
        {
            _handleView = Resources.Load<GameObject>(uriUIView);
        }

        return _handleView;
    }

    private void OnCloseUIView(MageAppUIViewMode mode)
    {
        // Only a close event for this widget's own mode has any effect. Clearing just that bit
        // leaves any other mode flags set.
        if (mode != modeUIView) { return; }

        _mageAppState.uiViewMode &= ~modeUIView;
    }

    #endregion

    #region Mono

    protected override void DoAwake()
    {
        base.DoAwake();

        _mageAppState = AppState.instance;

        Messenger.AddListener("MageAppUIViewEvent.CloseUIView", new Callback<MageAppUIViewMode>(OnCloseUIView));

        // Binding by name happens only when no container is assigned. GameObject.Find returns only
        // active objects, so the field stays null if none is found.
        if (UIContainer == null && autoBindUIContainer)
        {
            UIContainer = GameObject.Find("UIContainer");
        }
    }

    #endregion

    #region Protected methods
    protected override bool DoBreakTouch()
    {
        // A touch is refused while the widget is disabled, while another view is showing, or while
        // widgets are globally locked.
        return !widgetSettings.canExecute || _mageAppState.isShowUIView || _mageAppState.lockWidgets == true;
    }

    protected void DoAction()
    {
        if (_handleView == null)
        {
            _handleView = GetHandleUIView();
        }

        var isSuccess = _handleView != null;

        if (isSuccess)
        {
            GameObject go = Instantiate(_handleView);

            // With no container, the instance stays at the scene root and keeps the prefab's own
            // transform.
            if (UIContainer)
            {
                // Assigning transform.parent keeps the world position, so the local values are set
                // afterwards to override it.
                go.transform.parent = UIContainer.transform;
                go.transform.localPosition = positionUIView;
                go.transform.localRotation = rotationUIView;
                go.transform.localScale = scaleUIView;
            }
        }

        // ShowUIView is broadcast only when the event table has an entry for it. isSuccess is
        // false when no prefab could be loaded.
        if (Messenger.eventTable.ContainsKey("MageAppUIViewEvent.ShowUIView"))
        {
            Messenger.Broadcast("MageAppUIViewEvent.ShowUIView", modeUIView, isSuccess);
        }
    }

    protected void OnAction()
    {
        if (!fading)
        {
            DoAction();
        }
        else
        {
			// The widget stays disabled through the whole fade sequence. With the defaults it is
			// enabled again 0.5 + 0.2 + 1 + 0.5 = 2.2 s after the touch.
			this.widgetSettings.canExecute = false;
			MgScreenFaderController.Run(MageAppFadingMode.OutContinued, fadingOutTime);
            StartCoroutine(MgCoroutineHelper.WaitThenCallback(fadingOutTime + 0.2f, () =>
            {
                DoAction();
                MgScreenFaderController.Run(MageAppFadingMode.In, fadingInTime);
				
                StartCoroutine(MgCoroutineHelper.WaitThenCallback(1, () =>
				{
                    StartCoroutine(MgCoroutineHelper.WaitThenCallback(fadingInTime, () =>
					{
						this.widgetSettings.canExecute = true;
                    }));
                }));
			}));
        }
    }

    protected override void DoTouch()
    {
        // The shared state is fetched here if DoAwake has not already set it.
        if (_mageAppState == null)
            _mageAppState = AppState.instance;

        // These are the same refusal conditions as DoBreakTouch, checked again before any state is
        // changed.
        if (!this.widgetSettings.canExecute || _mageAppState.isShowUIView || _mageAppState.lockWidgets == true) { return; }

        // The mode bit is set before the gate opens, so it stays set while the gate is shown. Only
        // the cancel callback removes it.
        _mageAppState.uiViewMode |= modeUIView;

        Messenger.Broadcast("MageAppUIViewEvent.BeforeCreateUIView", modeUIView);

        if (this.widgetSettings.parentalGate)
        {
            _mageAppState.parentalGateSvc.CreateUIView(p=> 
            {
                OnAction();
            },(r) => 
            {
                _mageAppState.uiViewMode &= ~modeUIView;
                Messenger.Broadcast("MageAppUIViewEvent.CancelCreateUIView", modeUIView);
            });
        }
        else
        {
            OnAction();
        }
    }

    protected override void DoDestroy()
    {
        // The listener is removed only when the event table still holds the close event.
        if (Messenger.eventTable.ContainsKey("MageAppUIViewEvent.CloseUIView"))
        {
            Messenger.RemoveListener("MageAppUIViewEvent.CloseUIView", new Callback<MageAppUIViewMode>(OnCloseUIView));
        }
    }

	#endregion
}
