/*
 * Serializable settings for a screen fade and for a dimmed backdrop. ShallowCopy returns a
 * separate instance made with MemberwiseClone, so changing a field on one copy does not change the
 * other.
 */
using System;
using UnityEngine;

namespace Mage.Effects
{

[Serializable]
public class FadingParams
{
	public float duration = 0.5f;
	public MageAppFadingMode mode = MageAppFadingMode.OutContinued;
	public Color color = Color.white;
	public bool isAutoSetUIViewMode = true;

	public FadingParams()
	{
	}

	public FadingParams ShallowCopy()
	{
		return (FadingParams)this.MemberwiseClone();
	}

	/// <summary>
	/// Resets duration, mode and the view-mode flag; color keeps its current value.
	/// </summary>
	public void SetDefaultValues()
	{
		duration = 0.5f;
		mode = MageAppFadingMode.OutContinued;
		isAutoSetUIViewMode = true;
	}
}

[Serializable]
public class BackScreenParams
{
	public Color color = new Color( 0f, 0f, 0f, 0.67f );

	public BackScreenParams()
	{
	}

	public BackScreenParams ShallowCopy()
	{
		return (BackScreenParams)this.MemberwiseClone();
	}

	public void SetDefaultValues()
	{
		color = new Color( 0f, 0f, 0f, 0.67f );
	}
}

} // namespace Mage.Effects
