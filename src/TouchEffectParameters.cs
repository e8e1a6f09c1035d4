/*
 * Holds serializable tuning values and two per-frame helpers. Each helper changes a scale or
 * rotation by normalized time t and returns false once t reaches 1.
 */
using System;
using UnityEngine;

[Serializable]
public class TouchEffectParameters
{
	public float duration = 0.3f;
	public int cycles = 1;
	public float powerDecay = 1f;
	public float amplitude = 0.05f;
	public Vector3 extraScale = Vector3.one;
	public float speed = 1f;
	public Vector3 selectedScale = new Vector3(1.01f, 1.01f, 1f);
	public Vector3 initialScale = Vector3.zero;

	public bool WobbleReaction(float t, ref Vector3 scale)
	{
		if (t < 1f)
		{
			// At t = 0 the angle is π/2, so with the default amplitude of 0.05 x grows by 5% and y
			// shrinks by 5%. With cycles = 1 the angle ends at 2π.
			var angle = (0.5f + t * (cycles + 0.5f)) * Mathf.PI;
			// As t rises toward 1, (1 - a) falls to 0, so the effect fades out. A larger
			// powerDecay makes it fade out later.
			var a = Mathf.Pow(t, powerDecay);
			var b = amplitude * (1f - a) * Mathf.Sin(angle);
			scale.x = scale.x * (1f + b);
			scale.y = scale.y * (1f - b);
			return true;
		}
		return false;
	}

	public bool SwirlReaction(float t, ref Vector3 eulerAngles)
	{
		if (t < 1f)
		{
			var a = Mathf.Pow(t, powerDecay);
			// The rotation added each frame is scaled by smoothDeltaTime and drops to zero as t
			// approaches 1.
			var b = speed * (1f - a) * Time.smoothDeltaTime;
			eulerAngles.z += b;
			return true;
		}
		return false;
	}
}
