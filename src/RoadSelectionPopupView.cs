/// <summary>
/// Passes each of the four path-type buttons to the matching method on RoadSelectionPopupState; the
/// cast throws if State is another type.
/// </summary>
public class RoadSelectionPopupView : PopupBaseView
{
	public void OnRoadClicked()
	{
		((RoadSelectionPopupState)this.State).RoadClicked();
	}

	public void OnWalkwayClicked()
	{
		((RoadSelectionPopupState)this.State).WalkwayClicked();
	}

	public void OnRiverClicked()
	{
		((RoadSelectionPopupState)this.State).RiverClicked();
	}

	public void OnRailClicked()
	{
		((RoadSelectionPopupState)this.State).RailClicked();
	}
}
