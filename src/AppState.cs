using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The language the UI had and the one it has now.
/// </summary>
public class LanguageChangedEventArgs : EventArgs
{
  public LanguageChangedEventArgs(MageAppUILang oldLang, MageAppUILang newLang)
  {
    this.oldLang = oldLang;
    this.newLang = newLang;
  }

  public MageAppUILang oldLang { get; private set; }

  public MageAppUILang newLang { get; private set; }
}

/// <summary>
/// The application's shared state for the whole run: the views that are open, the widget lock,
/// the UI language and the parental gate service.
/// </summary>
public class AppState : GlobalSingletonBehaviour<AppState>
{
  public MageAppUIViewMode uiViewMode = MageAppUIViewMode.none;

  /// <summary>
  /// While set, widgets ignore touches.
  /// </summary>
  public bool lockWidgets;

  public bool breakScroll;

  public ParentalGateService parentalGateSvc = new ParentalGateService();

  public event Action<LanguageChangedEventArgs> AppLanguageChanged;

  private static bool _inited;
  private static Action _onInited;

  /// <summary>
  /// Raised once the app state is up; one who subscribes later is called at once.
  /// </summary>
  public static event Action OnInited
  {
    add
    {
      if (_inited) value();
      else _onInited += value;
    }
    remove { _onInited -= value; }
  }

  private GameObject _uiContainer;

  private MageAppUILang _currentLang = MageAppUILang.none;

  /// <summary>
  /// The scene's object named UIContainer, where views are put.
  /// </summary>
  public GameObject uiContainer
  {
    get
    {
      if (_uiContainer == null)
      {
        _uiContainer = GameObject.Find("UIContainer");
      }
      return _uiContainer;
    }
  }

  /// <summary>
  /// The aspect bucket of the main camera.
  /// </summary>
  public MageAppAspectRatio aspect
  {
    get { return MgCommonUtils.GetAspectRatio(Camera.main); }
  }

  public bool isShowUIView
  {
    get { return uiViewMode != MageAppUIViewMode.none; }
  }

  public bool isShowInAppUIView
  {
    get { return (uiViewMode & MageAppUIViewMode.InAppView) != 0; }
  }

  public bool isShowParentalGate
  {
    get { return (uiViewMode & MageAppUIViewMode.ParentalGateView) != 0; }
  }

  /// <summary>
  /// Closes every view and unlocks the widgets, as at the start.
  /// </summary>
  public void ResetState()
  {
    uiViewMode = MageAppUIViewMode.none;
    lockWidgets = false;
    breakScroll = false;
  }

  public void LoadScene(int sceneIndex)
  {
    SceneManager.LoadScene(sceneIndex);
  }

  /// <summary>
  /// The push banner's scene, or the main one.
  /// </summary>
  public void LoadScene(bool bannerScene)
  {
    AppSettings.SceneSettings scene = AppSettings.instance.scene;
    LoadScene(bannerScene ? scene.bannerIndex : scene.mainIndex);
  }

  /// <summary>
  /// A view that could not be made gives its mode back.
  /// </summary>
  private void OnShowUIView(MageAppUIViewMode mode, bool isSuccess)
  {
    if (!isSuccess) uiViewMode &= ~mode;
  }

  protected override void DoAwake()
  {
    Messenger.AddListener<MageAppUIViewMode, bool>(MageAppUIViewEvent.ShowUIView, OnShowUIView);
    _inited = true;
    Action inited = _onInited;
    _onInited = null;
    if (inited != null) inited();
  }

  /// <summary>
  /// The device's language as a UI language (by the language's English name), none when it has none.
  /// </summary>
  private static MageAppUILang SystemLang()
  {
    string name = Application.systemLanguage.ToString();
    CultureInfo culture = CultureInfo.GetCultures(CultureTypes.NeutralCultures).FirstOrDefault(c => c.EnglishName == name);
    return culture == null ? MageAppUILang.none : culture.TwoLetterISOLanguageName.ConvertToEnum(MageAppUILang.none);
  }

  protected override void DoDestroy()
  {
    if (Messenger.eventTable.ContainsKey(MageAppUIViewEvent.ShowUIView))
      Messenger.RemoveListener<MageAppUIViewMode, bool>(MageAppUIViewEvent.ShowUIView, OnShowUIView);
  }

  /// <summary>
  /// Starts at the system language when the settings are multi-language and support it, else at
  /// their default language; a change is told to AppLanguageChanged.
  /// </summary>
  public MageAppUILang currentLang
  {
    get
    {
      if (_currentLang == MageAppUILang.none)
      {
        AppSettings.UISettings ui = AppSettings.instance.ui;
        MageAppUILang system = SystemLang();
        _currentLang = ui.isMultiLang && system != MageAppUILang.none && ui.supportedLang.SafeGet(system, false) ? system : ui.defaultLang;
      }
      return _currentLang;
    }
    set
    {
      MageAppUILang oldLang = currentLang;
      if (value == oldLang) return;
      _currentLang = value;
      if (AppLanguageChanged != null)
      {
        AppLanguageChanged(new LanguageChangedEventArgs(oldLang, value));
      }
    }
  }
}
