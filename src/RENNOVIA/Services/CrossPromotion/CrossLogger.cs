/*
 * Builds console log lines for the cross-promotion code. Each entry point turns the source name
 * into a "source: " prefix, appends every remaining argument with no separator, passes the result
 * through AddTime, and sends it to Unity's Debug.Log, LogWarning or LogError according to the
 * message type.
 */
using System.Text;
using UnityEngine;

namespace RENNOVIA.Services.CrossPromotion
{
public static class CrossLogger
{
	public enum MessageType
	{
		Info,
		Warning,
		Error
	}

	// base wrappers
	public static void LogMsg(MessageType msgType, Color color, string source, params object[] text)
	{
		string fullSourceText = GetSourceTextForDevice(source);
		LogMsgBase(msgType, fullSourceText, text);
	}

	public static void LogInfoMsg(string source, params object[] text)
	{
		LogGenericMsg(MessageType.Info, source, text);
	}

	public static void LogErrorMsg(string source, params object[] text)
	{
		LogGenericMsg(MessageType.Error, source, text);
	}

	static void LogGenericMsg(MessageType msgType, string source, params object[] text)
	{
		string fullSourceText = GetSourceTextForDevice(source);
		LogMsgBase(msgType, fullSourceText, text);
	}

	static string GetSourceTextForDevice(string source)
	{
		string fullSourceText = string.Empty;

		{
			fullSourceText += source + ": ";
		}

		return fullSourceText;
	}

	static void LogMsgBase(MessageType msgType, string source, params object[] text)
	{
		System.Text.StringBuilder messageString = new System.Text.StringBuilder(source);

		// Arguments are appended back to back, so source "Loader" with ("count=", 3) produces
		// "Loader: count=3" before AddTime.
		foreach (var subs in text)
		{
			messageString.Append(subs);
		}

		string message = messageString.ToString().AddTime();

		if (msgType == MessageType.Info)
		{
			UnityEngine.Debug.Log(message);
		}
		else if (msgType == MessageType.Warning)
		{
			UnityEngine.Debug.LogWarning(message);
		}
		else
		{
			UnityEngine.Debug.LogError(message);
		}
	}
}

}
