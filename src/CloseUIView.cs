/*
 * Closes a view when touched by destroying a target object, which defaults to this widget's
 * parent. Before and after the destroy it broadcasts close events carrying the configured mode, so
 * other widgets can update shared state. With fading on, it locks all widgets, runs a fade-out,
 * and does the destroy, fade-in and after-close event in a delayed callback. It can also respond
 * to the Escape key through the same touch path, and it can unload unused assets when destroyed.
 */
using System;
using UnityEngine;
using FullInspector;
using Mage.Effects;

/// <summary>
/// Виджет по клику закрывает UIView
/// </summary>
[DisallowMultipleComponent]
public class CloseUIView : ButtonWidget
{
	[InspectorHeader("Настройки закрытия UIView")]
	[InspectorCategory("Action"), InspectorMargin(16)]
	public GameObject UIView;
	[InspectorCategory("Action")]
	public MageAppUIViewMode UIViewMode;
	[InspectorCategory("Action")]
	public bool callUnloadAssets;
	/// <summary>
	/// Обработка нажатия клавиши "Esc"
	/// </summary>
	[InspectorCategory("Action"), InspectorComment(CommentType.None, "Обрабатывать Esc")]
	public bool isHookEsc;
	/// <summary>
	/// Эффект перехода
	/// </summary>
	[InspectorCategory("Action"), InspectorComment(CommentType.None, "Эффект перехода")]
	public bool fading;
	[InspectorCategory("Action"), InspectorShowIf("fading")]
	public float fadingOutTime = 0.5f;
	[InspectorCategory("Action"), InspectorShowIf("fading")]
	public float fadingInTime = 0.5f;
	/// <summary>
	/// Событие *перед* закрытием UIView
	/// </summary>
	public Action<MonoBehaviour> beforePrefabCloseEvent;

	#region Mono

	protected override void DoAwake()
	{
		if (UIView == null)
		{
			// If no view is assigned in the inspector, the parent object is treated as the view to
			// close, so the widget must then have a parent.
			UIView = transform.parent.gameObject;
		}
	}

	#endregion

	/// <summary>
	/// Действие по разрушению UIView
	/// </summary>
	protected void OnAction()
	{
		if (UIView != null)
		{
			Destroy(UIView);
			// Clearing the reference makes later calls here and in DoTouch do nothing, so the view
			// is destroyed at most once.
			UIView = null;
		}
	}

	#region Protected methods

	protected override bool DoBreakTouch()
	{
		var isBreak = base.DoBreakTouch();
		
		if (isBreak)
		{
			// When the base check refuses the touch, listeners still get the mode through a
			// separate event.
			Messenger.Broadcast("MageAppUIViewEvent.breakCloseUIView", UIViewMode);
		}
		return isBreak;
	}

	protected override void DoTouch()
	{
		if (UIView == null)
		{
			return;
		}

		if (!fading)
		{
			if (beforePrefabCloseEvent != null)
			{
				beforePrefabCloseEvent(this);
			}

			Messenger.Broadcast("MageAppUIViewEvent.CloseUIView", UIViewMode);
			OnAction();
			Messenger.Broadcast("MageAppUIViewEvent.AfterCloseUIView", UIViewMode);
		}
		else
		{
			if (beforePrefabCloseEvent != null)
			{
				beforePrefabCloseEvent(this);
			}

			Messenger.Broadcast("MageAppUIViewEvent.CloseUIView", UIViewMode);
			widgetSettings.canExecute = false;
			// The current global lock value is saved so the delayed callback restores it rather
			// than forcing it to false.
			var lockState = AppState.instance.lockWidgets;
			// The mode is copied at touch time, so the after-close event reports the same mode as
			// the close event.
			var mode = UIViewMode;
			AppState.instance.lockWidgets = true;
			MgScreenFaderController.Run(MageAppFadingMode.OutContinued, fadingOutTime);
			// The destroy waits for the fade-out plus 0.2 s; with the defaults the callback runs
			// 0.7 s after the touch.
			StartCoroutine(MgCoroutineHelper.WaitThenCallback(fadingOutTime + 0.2f, () =>
				{
					widgetSettings.canExecute = true;
					AppState.instance.lockWidgets = lockState;
					OnAction();
					MgScreenFaderController.Run(MageAppFadingMode.In, fadingInTime);
					Messenger.Broadcast("MageAppUIViewEvent.AfterCloseUIView", mode);
			}));
		}
	}
	protected override void DoDestroy()
	{
		// This flag is reset every time the widget is destroyed, whether or not it closed its
		// view.
		AppState.instance.breakScroll = false;

		if (callUnloadAssets)
		{
			Resources.UnloadUnusedAssets();
		}
	}

	private void Update()
	{
		if (!isHookEsc)
			return;

		if (Input.GetKeyUp(KeyCode.Escape) && !AppState.instance.isShowParentalGate)
		{
			// This clears the pressed state of every input for the frame, so other scripts do not
			// handle the same Escape release.
			Input.ResetInputAxes();
			Touch();
		}
	}
	#endregion
}
