/*
 * A serializable app identity record read through MgBaseJSONData; it exposes the tag and uses the
 * Google package name both as appId and as the check for a platform entry.
 */
using System;
using UnityEngine;

namespace RENNOVIA.Services.DynamicLinks
{
[Serializable]
public class AppIdentifierInfo  : MgBaseJSONData<AppIdentifierInfo>
{
	[SerializeField] string _tag;

	[SerializeField] string _googlePackageName;
	[SerializeField] string _amazonPackageName;
	[SerializeField] string _appleId;

	public string tag
	{
		get
		{
			return _tag;
		}
	}

	public string appId
	{
		get
		{
			return _googlePackageName;
		}
	}

	public bool hasCurrentPlatformEntry
	{
		get
		{
			return !string.IsNullOrEmpty(_googlePackageName);
		}
	}
}

}
