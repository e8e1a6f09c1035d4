using System;
using UnityEngine;

namespace RENNOVIA.Services.CrossPromotion
{
	/// <summary>
	/// A promo prefab's load: on success the prefab; on failure completed tells whether the failure
	/// is final.
	/// </summary>
	public class PromoPrefabLoadEventArgs : EventArgs
	{
		public PromoPrefabLoadEventArgs(string bundleName, bool completed, GameObject prefab)
		{
			this.bundleName = bundleName;
			this.completed = completed;
			this.prefab = prefab;
		}

		public string bundleName { get; private set; }

		public bool completed { get; private set; }

		public GameObject prefab { get; private set; }
	}
}
