using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using RESTClient;
using UnityEngine;

namespace RENNOVIA.FileStorage
{
  /// <summary>
  /// Downloads files from the storage and hands the response to a callback.
  /// </summary>
  public static class FileLoader
  {
    /// <summary>
    /// Who asks for the file: the cross promotion, or the app's own configs.
    /// </summary>
    public enum LoadSet
    {
      CROSS_PROMO,
      ProtoApp
    }

    public static void GetTextBlob(LoadSet set, Action<RestResponse> callback, string url)
    {
      MgCoroutineHelper.StartCoroutine(Request(set, callback, url));
    }

    private static IEnumerator Request(LoadSet set, Action<RestResponse> callback, string url)
    {
      Debug.Log("FileLoader: " + set + " requests " + url);
      using (WWW www = new WWW(url))
      {
        yield return www;
        Debug.Log("FileLoader: " + url + " answered " + (www.error ?? "OK"));
        callback(new RestResponse(url, StatusOf(www), www.error, www.error == null ? www.text : string.Empty));
      }
    }

    /// <summary>
    /// The status line's code ("HTTP/1.1 404 Not Found" gives 404); 0 when no answer came.
    /// </summary>
    private static HttpStatusCode StatusOf(WWW www)
    {
      string status;
      int code = 0;
      if (www.responseHeaders.TryGetValue("STATUS", out status))
      {
        string[] parts = status.Split(' ');
        if (parts.Length > 1) int.TryParse(parts[1], out code);
      }
      return (HttpStatusCode)code;
    }
  }
}
