using System;
using IXBERO.Core;

/// <summary>
/// The city advisor's hints, opened from the HUD: the first need of the city that its balloons
/// ask for (homes, jobs, community buildings, roads, walkways, rivers, schools, hospitals, police,
/// fire stations, a bigger home), whatever their timing, with the popup and action a tap on that
/// balloon opens; when the city needs none, a plain info popup.
/// </summary>
public class CIGCityAdvisor : SingletonMonobehaviour<CIGCityAdvisor>
{
    public void Show()
    {
        CIGFeedbackManager feedback = CIGFeedbackManager.Instance;
        CIGSpeechBalloon[] advice =
        {
            feedback.ResidentialBalloon, feedback.UnemployedBalloon, feedback.CommunityBalloon, feedback.CarBalloon,
            feedback.WalkBalloon, feedback.BoatBalloon, feedback.EducationBalloon, feedback.HospitalWantedBalloon,
            feedback.PoliceWantedBalloon, feedback.FiredepartmentWantedBalloon, feedback.UpgradeBalloon,
        };
        CIGSpeechBalloon first = Array.Find(advice, balloon => balloon.IsNeeded);
        if (first == null)
        {
            PopupManager.Instance.ShowInfoPopup(Localization.Get("city_advisor", true), Localization.Get("city_advisor_no_advice", true));
            return;
        }
        first.OnIconClicked(new CIGFeedbackManager.VehicleWithMission { Mission = first });
    }
}
