using System;

namespace RENNOVIA.Services.CrossPromotion
{
	/// <summary>
	/// How a promo prefab animates: the intro on its own, then the background clip after a random
	/// delay between minDelay and maxDelay seconds.
	/// </summary>
	[Serializable]
	public class PromoPrefabAnimationSettings
	{
		public bool autoIntro = CrossConstants.defaultAnimAutoIntro;
		public bool autoBackground = CrossConstants.defaultAnimAutoBackground;
		public float minDelay = CrossConstants.defaultAnimMinDelay;
		public float maxDelay = CrossConstants.defaultAnimMaxDelay;
		public bool startWithIntro = CrossConstants.defaultAnimStartWithIntro;
	}
}
