namespace RENNOVIA.Services.CrossPromotion
{
	/// <summary>
	/// Whether promo icons stay where they are put (Static) or move with the scene.
	/// </summary>
	public enum IconMovementType
	{
		Static,
		Moving
	}
}
