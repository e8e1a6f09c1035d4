/*
 * Fades a target object's materials between opaque and transparent over a given number of frames,
 * and can give a second object the complementary alpha. OnTransparent starts a fade, either called
 * directly or from an animation event broadcast on "AE_TransparentEffect". Update then steps the
 * alpha each frame until it reaches the end value; only one fade runs at a time. With autoZ, the
 * target moves just in front of the main camera while fading and returns to its original z once it
 * reaches zero alpha.
 */
using UnityEngine;

[AddComponentMenu("Mage/Effects/Transparent")]
public class MgTransparentEffect : MonoBehaviour 
{
	public float speed = 1.0f;
	public bool isApply = true;
	public bool autoZ = false;
	
	public GameObject targetEffect;
	public GameObject targetInvertedEffect;
	
	private bool _noEffect = true;
	private float _duration;
	private float _delta;
	
	private float _startAlpha;
	private float _endAlpha=1.0f;
	
	private float _alpha;
	
	private float _origZ;
	
	private string _eventType = "AE_TransparentEffect";
	
	/// <summary>
	/// Sets alpha on every material with a "_Color" property on the target and its child renderers.
	/// GetComponentsInChildren also returns the target's own renderer, so that renderer is set
	/// twice with the same value.
	/// </summary>
	private void _SetTransparent(float alpha, GameObject target)
	{
		Renderer __renderer = target.GetComponent<Renderer>();
		Renderer[] __renList = target.GetComponentsInChildren<Renderer>();

		if(__renderer != null && __renderer.material != null && __renderer.material.HasProperty("_Color"))
		{
			Color __c = __renderer.material.color;
			__c.a = alpha;
			__renderer.material.color = __c;			
		}
		
		if(__renList != null)
		{
			foreach(Renderer __ren in __renList)
			{
				if(__ren.material != null && __ren.material.HasProperty("_Color"))
				{
					Color __c = __ren.material.color;
					__c.a = alpha;
					__ren.material.color = __c;
				}
			}
		}		
	}
	
	private void SetTransparent(float alpha)
	{
		if(targetEffect == null)
		{
			return;
		}
		
		_SetTransparent(alpha, targetEffect);
		
		if(targetInvertedEffect)
		{
			// The inverted target gets 1 - alpha, so one object appears as the other disappears.
			_SetTransparent(1f - alpha, targetInvertedEffect);
		}
	}
	
	public void OnTransparent(float alphaEnd, int frameCount )
	{
		// Calls that arrive while a fade is running, or while isApply is off, are ignored.
		if( !_noEffect || !isApply )
		{
			return;
		}
		if( frameCount <= 0 )
		{
			SetTransparent(alphaEnd);
			
			if(autoZ && Mathf.Approximately( alphaEnd, 0f ))
			{
				Vector3 __pos = targetEffect.transform.position;
				__pos.z = _origZ;
				targetEffect.transform.position = __pos;
			}
			return;
		}
		else
		{			
			if(autoZ)
			{
				Vector3 __pos = targetEffect.transform.position;
				__pos.z = Camera.main.transform.position.z + 0.5f;
				targetEffect.transform.position = __pos;
			}
		}
		
		_noEffect = false;
		
		// frameCount is counted as frames at 60 per second, scaled by speed: 30 frames at speed 1
		// give 0.5 seconds.
		_duration = frameCount / ( speed * 60f );
		
		_endAlpha = alphaEnd;
		// The start is 1 minus the end: an end of 0 starts at 1, an end of 0.3 starts at 0.7. With
		// 0.5 seconds and an end of 0, the delta below becomes -2 per second.
		_startAlpha = 1f - _endAlpha;
		_alpha = _startAlpha;
		
		// Alpha per second; each Update adds it times the frame's time.
		_delta = 1f / _duration;
		
		if(_startAlpha > _endAlpha)
		{
			_delta *= -1;
		}
	}
	
	public void OnTransparent( AnimationEvent ae )
	{
		// Only events whose string parameter matches this object's name apply; the float gives the
		// end alpha and the int gives the frame count.
		if ( this.name != ae.stringParameter )
		{
			return;
		}
		
		OnTransparent( ae.floatParameter, ae.intParameter );
	}
	
	//EVENT
	void Awake()
	{
		_noEffect = true;
		
		if( targetEffect == null )
		{
			targetEffect = this.gameObject;
		}
		
		// The original z is captured here, before any fade can move the object.
		_origZ = targetEffect.transform.position.z;
		
		Messenger.AddListener<AnimationEvent>( _eventType, new Callback<AnimationEvent>( OnTransparent ) );
	}
	
	void Update () 
	{
		if(_noEffect)
		{
			return;
		}
		
		// The fade is done once alpha has reached or passed the end value in its direction of
		// travel; the end value is then set exactly.
		if ( (_delta < 0 && (_endAlpha - _alpha) >= 0)
		    || (_delta >= 0 && (_endAlpha - _alpha) <= 0) )
		{
			SetTransparent(_endAlpha);
			_noEffect = true;
			
			if(autoZ && Mathf.Approximately( _endAlpha, 0f ))
			{
				Vector3 __pos = targetEffect.transform.position;
				__pos.z = _origZ;
				targetEffect.transform.position = __pos;
			}
		}
		else
		{
			SetTransparent(_alpha);
		}
		
		_alpha += _delta * Time.deltaTime;
	}
	
    private void OnDestroy()
    {
		if( Messenger.eventTable.ContainsKey( _eventType ) ) Messenger.RemoveListener<AnimationEvent>( _eventType, new Callback<AnimationEvent>( OnTransparent ) );
    }
}
