namespace LanvoRix.Tracking
{
    /// <summary>
    /// A building started or demolished; the label is the building's name.
    /// </summary>
    public class BuildingAction : TrackingEvent
    {
        public enum Actions
        {
            Construction,
            Destroy
        }

        public BuildingAction(Actions action, string buildingName) : base("Building", action.ToString(), buildingName)
        {
        }
    }
}
