namespace CIGEnums
{
	/// <summary>
	/// The kind of an icon shown over a building (GridTileIcon.SetIcon).
	/// </summary>
	public enum BuildingIcon
	{
		Currency,
		Demolish,
		Idle,
		MoveArrow,
		NoRails,
		NoRoad
	}
}
