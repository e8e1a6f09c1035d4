using UnityEngine;
using System;

/// <summary>
/// Виджет по клику открывает диалог фидбака
/// </summary>
[DisallowMultipleComponent]
public class MageReviewButton : BaseOpenUrlButton
{
	/// <summary>
	/// Destroyed one second after the review opens; until then further touches are ignored.
	/// </summary>
	public GameObject uiView;
	public Action<MonoBehaviour> doneRequestReviewHandler;

	private bool _reviewPending;

	private void OpenReview()
	{
		ReviewRequestProxy.OpenReview();

		_reviewPending = true;
		StartCoroutine(MgCoroutineHelper.WaitThenCallback(1, () => 
		{
			_reviewPending = false;
			if (uiView != null)
			{
				Destroy(uiView);
				uiView = null;
			}
		}));
	}

	protected override void DoAwake()
	{
		base.DoAwake();
		// The ReviewView flag stays set for this widget's whole lifetime and is cleared only in
		// DoDestroy.
		AppState.instance.uiViewMode |= MageAppUIViewMode.ReviewView;
	}

	protected override void DoTouch()
    {
		// While a review is pending, repeated taps neither track nor reopen.
		if (_reviewPending)
			return;

		uaData["action"] = "touch";
		AnalyticsService.instance.TrackEvent(_uaOpenUrlEvent, uaData);

		if (widgetSettings.parentalGate)
		{
			// "touch" is tracked for every tap, "open" only once the gate passes.
			AppState.instance.parentalGateSvc.CreateUIView((p) =>
			{
				uaData["action"] = "open";
				AnalyticsService.instance.TrackEvent(_uaOpenUrlEvent, uaData);

				MgAudioHelper.Click();
				OpenReview();
			});
		}
		else
		{
			uaData["action"] = "open";
			AnalyticsService.instance.TrackEvent(_uaOpenUrlEvent, uaData);
			MgAudioHelper.Click();
			OpenReview();
		}
	}

	protected override void DoDestroy()
	{
		AppState.instance.uiViewMode &= ~MageAppUIViewMode.ReviewView;
		// The handler runs after the ReviewView flag is cleared, so it sees the flag unset.
		this.doneRequestReviewHandler?.Invoke(this);
		base.DoDestroy();
	}
}
