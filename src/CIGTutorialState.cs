/// <summary>
/// Tutorial steps in the order they run; saves store the int value (0..14), and every step after
/// Success counts as finished.
/// </summary>
public enum CIGTutorialState
{
    Initial,
    Welcome,
    BuildHouse,
    SpeedupHouse,
    Road,
    BuildPower,
    SpeedupPower,
    BuildPark,
    BuildFarm,
    CityAdvisor,
    SocialPopup,
    Success,
    TimewarpWait,
    Timewarp,
    Finished
}
