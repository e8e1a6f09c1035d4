using UnityEngine;

/// <summary>
/// Something that follows the UI language: DoInitAwake prepares it, OnChangeLangUI applies the
/// language at start and again on every change.
/// </summary>
public abstract class BaseLangSwitcher : MonoBehaviour
{
  protected abstract void DoInitAwake();

  protected abstract void OnChangeLangUI(MageAppUILang newLang);

  private void OnLanguageChanged(LanguageChangedEventArgs args)
  {
    OnChangeLangUI(args.newLang);
  }

  private void Awake()
  {
    DoInitAwake();
  }

  private void Start()
  {
    AppState appState = GlobalSingletonBehaviour<AppState>.instance;
    appState.AppLanguageChanged += OnLanguageChanged;
    OnChangeLangUI(appState.currentLang);
  }

  private void OnDestroy()
  {
    AppState appState = GlobalSingletonBehaviour<AppState>.instance;
    appState.AppLanguageChanged -= OnLanguageChanged;
  }
}
