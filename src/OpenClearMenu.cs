/*
 * Opens the clear menu on touch, optionally behind a parental gate, and reports each step to Unity
 * Analytics as an OpenClearMenu event. DoTouch logs the touch and stops if the widget can't run or
 * widgets are locked. Otherwise it sets this view's flag in uiViewMode and announces the view
 * before opening it. Through the gate, the first callback logs open and runs OnAction, and the
 * other two log destroy, clear the flag and broadcast the cancel event.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

public class OpenClearMenu : OpenUIView
{
    protected override void DoAwake()
    {
        _mageAppState = GlobalSingletonBehaviour<AppState>.instance;
        base.DoAwake();
    }
    protected override void DoTouch()
    {
        string eventName = "OpenClearMenu";
        var userData = new Dictionary<string, object>();


        userData.Add("action", "touch");

        // Assert about null log 
        if (_mageAppState == null)
        {
            _mageAppState = GlobalSingletonBehaviour<AppState>.instance;
        }

        // The touch is logged before the checks, so blocked touches are counted too.
        Analytics.CustomEvent(eventName, userData);
        if (widgetSettings.canExecute == false || _mageAppState.lockWidgets) return;

        // uiViewMode is a bit set: OR adds this view's bit, and the cancel callbacks clear only
        // that bit with AND NOT.
        _mageAppState.uiViewMode |= modeUIView;
        Messenger.Broadcast<MageAppUIViewMode>("MageAppUIViewEvent.BeforeCreateUIView", modeUIView);

        if (widgetSettings.parentalGate)
        {
            _mageAppState.parentalGateSvc.CreateUIView(
                (vc) =>
                {                   
                    string eventName = "OpenClearMenu";
                    var eventData = new Dictionary<string, object>();
                    
                    eventData.Add("action", "open");

                    Analytics.CustomEvent(eventName, eventData);

                    OnAction();
                },
                (vc) =>
                {
                    string eventName = "OpenClearMenu";
                    var eventData = new Dictionary<string, object>();


                    eventData.Add("action", "destroy");


                    Analytics.CustomEvent(eventName, eventData);

                    _mageAppState.uiViewMode &= ~modeUIView;
                    Messenger.Broadcast<MageAppUIViewMode>("MageAppUIViewEvent.CancelCreateUIView", modeUIView);
                },
                (vc) =>
                {
                    string eventName = "OpenClearMenu";
                    var eventData = new Dictionary<string, object>();
                    
                    eventData.Add("action", "destroy");

                    Analytics.CustomEvent(eventName, eventData);

                    _mageAppState.uiViewMode &= ~modeUIView;
                    Messenger.Broadcast<MageAppUIViewMode>("MageAppUIViewEvent.CancelCreateUIView", modeUIView);
                });
            // Returning right after creating the gate leaves OnAction to the first callback, so
            // the menu opens only through it.
            return;
        }
        OnAction();
    }
    protected override bool DoBreakTouch()
    {
        return false;
    }
}
