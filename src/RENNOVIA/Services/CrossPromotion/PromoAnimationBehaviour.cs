using System;
using System.Collections;
using UnityEngine;
using Random = UnityEngine.Random;

namespace RENNOVIA.Services.CrossPromotion
{
	/// <summary>
	/// Drives a banner's intro clip once, then the background clip at random intervals; isReady is
	/// false while a reset or setup is pending.
	/// </summary>
	public class PromoAnimationBehaviour: MonoBehaviour
	{
		[HideInInspector, SerializeField]
		private bool _autoIntro = true;
		[HideInInspector, SerializeField]
		private bool _autoBackground = true;
	
		[HideInInspector, SerializeField]
		private float _minDelay;
		[HideInInspector, SerializeField]
		private float _maxDelay;
	
		[SerializeField, HideInInspector]
		private bool _startWithIntroAnim;

		private bool _resetting = false;
	
		private bool _playingIntro = true;
		private Animation _mainAnimation;


		public bool isReady
		{
			get { return !_resetting; }
		}

		/// <summary>
		/// Returns null unless a child Animation has both the intro and background clips; retried
		/// on every access until one does.
		/// </summary>
		public Animation mainAnimation
		{
			get
			{
				// try to get animation component, if prev attempt was'n successful
				if ( _mainAnimation == null ) {
					_mainAnimation = gameObject.GetComponentInChildren<Animation>();
					// and check if both animation obj is have all necessary clips
					if (
						_mainAnimation == null ||
						_mainAnimation[CrossConstants.animIntroClipName] == null ||
						_mainAnimation[CrossConstants.animBackgroundClipName] == null
					) {
						_mainAnimation = null;
					}
				}

				return _mainAnimation;
			}
		}
	
		
		/// <summary>
		/// Stores settings and parks the animation on the intro's last frame; isReady turns true
		/// after the end of frame.
		/// </summary>
		public void ConfigureAsync(bool autoIntro, bool autoBackground, float minDelay, float maxDelay, bool startWithIntro)
		{
			_autoIntro = autoIntro;
			_autoBackground = autoBackground;
			_minDelay = minDelay;
			_maxDelay = maxDelay;
			_startWithIntroAnim = startWithIntro;

			_resetting = true;
			StartCoroutine(AsyncInit());
		}

		public void SampleToFirstFrameAsync()
		{
			_resetting = true;
			StartCoroutine(AsyncReset());
		}
		
		/// <summary>
		/// _playingIntro is set true so the next Run plays the intro again.
		/// </summary>
		public void Reset(Action callback = null)
		{
			_resetting = true;
			Stop();
			StartCoroutine(ResetAnim(callback));
			_playingIntro = true ;
		}
		
		/// <summary>
		/// First call plays the intro, later calls go straight to the background loop.
		/// </summary>
		public void Run()
		{
			if ( _playingIntro ) {
				_playingIntro = false;
				StartCoroutine(PlayIntroAnimAndWait());
			}
			else {
				StartBackgroundLoop();
			}
		}

		public void Stop(bool stopPlayingAnimation = false)
		{
			StopAllCoroutines();
			if ( stopPlayingAnimation ) {
				mainAnimation.Stop();
			}
		}

		public void PlayIntroAnimation()
		{
			if ( mainAnimation != null ) {
				mainAnimation.Play(CrossConstants.animIntroClipName);
			}
		}

		public void PlayBackgroundAnimation()
		{
			if ( mainAnimation != null ) {
				mainAnimation.Play(CrossConstants.animBackgroundClipName);
			}
		}
		
		/// <summary>
		/// Poses the clip at the given time without leaving it playing; returns false if sampling
		/// throws, e.g. on a missing clip.
		/// </summary>
		public bool SampleAnimation(Animation animComp, string clipName, float time)
		{
			try {
				animComp[clipName].time = time;
				animComp[clipName].enabled = true;
				animComp.Sample();
				animComp[clipName].enabled = false;
				return true;
			}
			catch (Exception e) {
				if (Debug.isDebugBuild)  {
					Debug.LogWarning($"SampleAnimation() failed! {e} At {Time.time}");
				}
			}
			return false;
		}
		
		
		private IEnumerator AsyncInit()
		{
			if ( mainAnimation == null ) {
				_resetting = false;
				yield break;
			}

			// to make sure animation obj is at rest
			mainAnimation.Stop();
			mainAnimation.playAutomatically = false;
			mainAnimation.clip = null;

			// enable both anims for sample() call
			mainAnimation.Play(CrossConstants.animIntroClipName);
			SampleAnimation(mainAnimation, CrossConstants.animIntroClipName, mainAnimation[CrossConstants.animIntroClipName].length);

			yield return new WaitForEndOfFrame();
			
			// animations are in sync now
			_resetting = false;
		}

		private IEnumerator AsyncReset()
		{
			if ( mainAnimation == null ) {
				_resetting = false;
				yield break;
			}

			// to make sure animation obj is at rest
			mainAnimation.Stop();

			// prepare animation for start from sample position
			var startWithIntro = _autoIntro || ( !_autoBackground && _startWithIntroAnim );
			if ( startWithIntro ) {
				mainAnimation.Play(CrossConstants.animIntroClipName);
				SampleAnimation(mainAnimation, CrossConstants.animIntroClipName, 0);
				yield return new WaitForEndOfFrame();
			}
			
			// animations are in sync now
			_resetting = false;
		}

		private IEnumerator ResetAnim(Action callback)
		{
			if ( mainAnimation == null ) {
				if ( callback != null ) {
					callback();
				}
				_resetting = false;
				yield break;
			}

			// to make sure animation obj is at rest
			mainAnimation.Stop();
			
			// enable both anims for sample() call
			mainAnimation.Play(CrossConstants.animBackgroundClipName);
			SampleAnimation(mainAnimation, CrossConstants.animBackgroundClipName, 0);
			
			// wait until it be applied
			yield return new WaitForEndOfFrame();

			mainAnimation.Play(CrossConstants.animIntroClipName);
			SampleAnimation(mainAnimation, CrossConstants.animIntroClipName, 0);

			yield return new WaitForEndOfFrame();
			if ( callback != null ) {
				callback();
			}
			
			// animations are in sync now
			_resetting = false;
		}
		
		private IEnumerator PlayIntroAnimAndWait()
		{
			// play intro anim and wait
			if ( _autoIntro ) {
				PlayIntroAnimation();
			}
			else {
				// we don't play intro, so just jump to last frame and wait a bit
				SampleAnimation(mainAnimation, CrossConstants.animIntroClipName, mainAnimation[CrossConstants.animIntroClipName].length);
				yield return new WaitForEndOfFrame();
			}
			
			// Also covers the skipped intro: a finished sample leaves nothing playing, so the loop
			// exits at once.
			while (mainAnimation.isPlaying) {
				yield return new WaitForEndOfFrame();
			}

			// done, start playing background anim
			StartBackgroundLoop();
		}

		private void StartBackgroundLoop()
		{
			// Stops the intro coroutine that may be calling this, so only one loop runs.
			StopAllCoroutines();
			if ( _autoBackground ) {
				StartCoroutine(PlayBackgroundClipContinuously());
			}
		}
		
		// while application is running play repeatable animation once every X seconds
		private IEnumerator PlayBackgroundClipContinuously()
		{
			// Exits if Reset ran meanwhile.
			if ( _playingIntro ) {
				yield break;
			}

			float clipLength = mainAnimation.GetClip(CrossConstants.animBackgroundClipName).length;
			// Delays are counted from clip start, so clip length is added; e.g. clip 2s, min 3,
			// max 5 waits 5 to 7 s between plays.
			float delayFloor = clipLength + _minDelay;
			float delayCeil = clipLength + _maxDelay;

			while (true) {
				yield return new WaitForSeconds(Random.Range(delayFloor, delayCeil));
				PlayBackgroundAnimation();
			}
		}
	
	}
}
