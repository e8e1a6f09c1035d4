/*
 * Sends app analytics to Unity Analytics as custom events. Screen views, deeplinks and exceptions
 * become the events "Location", "Deeplink" and "Error", each with a small property dictionary. The
 * TrackEvent overloads fill in the default category and subcategory, then pass on to a
 * four-argument form. That form sends only the event name and payload, so category and subcategory
 * never reach the event.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Analytics;

public class AnalyticsService : GlobalSingletonBehaviour<AnalyticsService>
{
    /// <summary>
    /// These defaults are only substituted by the shorter TrackEvent overloads; since the
    /// four-argument forms drop the category and subcategory, changing these values does not alter
    /// what is sent.
    /// </summary>
    private string _defaultCategory = "Default";
    private string _defaultSubCategory = "Default";
    
    public AnalyticsService()
    {
    }

    public void SetUserIdentity(string userId)
    {
        // Unity Analytics associates the given id with events reported after this call.
        Analytics.SetUserId(userId);
    }

	public void TrackScreen(string screenName)
	{
        var properties = new Dictionary<string, object>();
        // A single "value" property carries the screen name; for example, TrackScreen("Shop")
        // sends event "Location" with {value: "Shop"}.
        properties.Add("value", screenName);
		Analytics.CustomEvent("Location", properties);
	}

    public void TrackDeeplink(string deeplink){
        var properties = new Dictionary<string, object>();
        properties.Add("value", deeplink);
		Analytics.CustomEvent("Deeplink", properties);

    }

    public void TrackTransaction(string productId, string transactionId, decimal price, string currencyCode)
    {
        
    }

    public void TrackTransactionError(string productId, string error)
    {
        
    }

    public void TrackException(Exception e)
    {
        var properties = new Dictionary<string, object>();
        properties.Add("message", e.Message);
        properties.Add("type", e.GetType().Name);
        // An exception that was created but never thrown has a null StackTrace, so this entry can
        // be null.
        properties.Add("stackTrace", e.StackTrace);
		Analytics.CustomEvent("Error", properties);
    }

	public void TrackEvent(string eventCategory, string eventSubCategory, string eventName, IDictionary<string, object> args)
	{
		// Category and subcategory are accepted but unused; all dictionary-payload overloads end
		// here and send only eventName and args.
		Analytics.CustomEvent(eventName, args);
	}

    public void TrackEvent(string eventCategory, string eventName, IDictionary<string, object> args)
    {
        TrackEvent(eventCategory, _defaultSubCategory, eventName, args);
    }

    public void TrackEvent(string eventName, IDictionary<string, object> args)
    {
        TrackEvent(_defaultCategory, _defaultSubCategory, eventName, args);
    }

	public void TrackEvent(string eventCategory, string eventSubCategory, string eventName, string value)
	{
        var properties = new Dictionary<string, object>();
        // Wraps the string as the only property; for example, TrackEvent("level", "5") sends event
        // "level" with {value: "5"}.
        properties.Add("value", value);
        Analytics.CustomEvent(eventName, properties);
	}
	
	public void TrackEvent(string eventCategory, string eventName, string value)
	{
		TrackEvent(eventCategory, _defaultSubCategory, eventName, value);
	}
	
	public void TrackEvent(string eventName, string value)
	{
		TrackEvent(_defaultCategory, _defaultSubCategory, eventName, value);
	}
	
	public void TrackEvent(string eventCategory, string eventSubCategory, string eventName, long value)
	{
        var properties = new Dictionary<string, object>();
        // The long is boxed into the dictionary as a long, so the "value" property keeps its
        // numeric type rather than becoming text.
        properties.Add("value", value);
		Analytics.CustomEvent(eventName, properties);
	}
	
	public void TrackEvent(string eventCategory, string eventName, long value)
	{
		TrackEvent(eventCategory, _defaultSubCategory, eventName, value);
	}
	
	public void TrackEvent(string eventName, long value)
	{
		TrackEvent(_defaultCategory, _defaultSubCategory, eventName, value);
	}

	public void Run()
    {

    }

    protected override void DoAwake()
    {
    }
}
