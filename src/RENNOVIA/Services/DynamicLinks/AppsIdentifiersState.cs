/*
 * Serializable cross-promotion app table holding a config version, a schema string and a list of
 * app identifiers, plus a tag lookup rebuilt after loading. It loads from the saved JSON under the
 * persistent data path, else from the bundled Resources asset, else starts empty at version 0. The
 * file name includes the revision and is shared by the local file, the Resources asset and the
 * remote URL.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using RENNOVIA.Services.CrossPromotion;

namespace RENNOVIA.Services.DynamicLinks
{
	[System.Serializable]
	public class AppsIdentifiersState : MgBaseJSONData<AppsIdentifiersState>
	{
		/// <summary>
		/// Changing the revision changes the asset name in all three places, so files saved under
		/// the old name are no longer read.
		/// </summary>
		private const int _revision = 2;
		private const string _nestedFolder = "svc-dynamic-links";
		
		private static string __localUri = null;
		
		private static string _remoteUri = null;
		
		private static string __assetName = null;

		[SerializeField] private int _codeVersion = 0;
		
		[SerializeField] private string _schemaVersion = "20180124";
		
		[SerializeField] private List<AppIdentifierInfo> _identifiers = new List<AppIdentifierInfo>();

		/// <summary>
		/// Not serialized; RefreshTags is the only code that fills it.
		/// </summary>
		[System.NonSerialized] private Dictionary<string, AppIdentifierInfo> _tagIdentifiers = new Dictionary<string, AppIdentifierInfo>();
		
		
		public static string localUri
		{
			get
			{
				if (__localUri == null)
				{
					__localUri = Application.persistentDataPath + "/" + _nestedFolder + "/" + _assetName + ".json";
				}
				return __localUri;
			}
		}

		public static string remoteUri
		{
			get
			{
				if (string.IsNullOrEmpty(_remoteUri))
				{
					_remoteUri = RENNOVIA.FileStorage.Client.AppConfigContainer + "/release/" + _assetName + ".json";
				}
				return _remoteUri;
			}
		}
		
		private static string _assetName
		{
			get
			{
				if (__assetName == null)
				{
					__assetName = "appsidentifiersstate-" + _revision.ToString();
				}
				return __assetName;
			}
		}
		
		
		public static AppsIdentifiersState CreateInstanceFromSavedData()
		{
			AppsIdentifiersState outDataState = null;

			//1. try load from AppData folder
			string localFile = localUri;
			if(!string.IsNullOrEmpty(localFile) && File.Exists(localFile))
			{
				outDataState = CreateFromFile(localFile);
			}

			//2. try load from Resources folder
			if (outDataState == null)
			{
				// Resources.Load paths take no file extension, so ".json" is omitted here.
				localFile = _nestedFolder + "/" + _assetName;
				TextAsset res = Resources.Load<TextAsset>(localFile);
				if (res != null && !string.IsNullOrEmpty(res.text))
				{
					outDataState = CreateFromString(res.text);
				}
			}

			if(outDataState == null)
			{
				CrossLogger.LogErrorMsg(typeof(AppsIdentifiersState).Name, "can not find source file; init empty instance, v 0");
				// The empty instance keeps version 0, so any positive remote version triggers a
				// download.
				return new AppsIdentifiersState();
			}

			//3. refresh tags collection
			outDataState.RefreshTags();

			AppsIdentifiersContoller.Log("init v ", outDataState.codeVersion, " from ", localFile);
			
			return outDataState;
		}
		
		
		public List<AppIdentifierInfo> identifiers
		{
			get { return _identifiers; }
		}

		public Dictionary<string, AppIdentifierInfo> tagIdentifiers
		{
			get { return _tagIdentifiers; }
		}

		public int codeVersion
		{
			get { return _codeVersion; }
		}


		/// <summary>
		/// Creates the folder first because the base save writes localUri inside it; returns the
		/// base save's result.
		/// </summary>
		public bool SaveToFile()
		{
			string dir = Application.persistentDataPath + "/" + _nestedFolder;
			if (!Directory.Exists(dir))
			{
				Directory.CreateDirectory(dir);
			}
			return base.SaveToFile(localUri, true);
		}
		
		/// <summary>
		/// Dictionary.Add throws on a duplicate or null tag, so identifiers must have unique,
		/// non-null tags.
		/// </summary>
		public void RefreshTags()
		{
			_tagIdentifiers.Clear();
			if (_identifiers == null) return;
			for (int i = 0; i < _identifiers.Count; i++)
			{
				_tagIdentifiers.Add(_identifiers[i].tag, _identifiers[i]);
			}
		}
	}
}
