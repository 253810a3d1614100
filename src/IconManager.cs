/*
 * Spawns floating reward plings and mission icons under the UI3D parent. Each pling Show call
 * instantiates PlingPrefab, looks up the sprite name for its type in the Plings table, plays the
 * pling sound unless told not to, and hands the Pling a three-second display. The overload that
 * takes an XP string shows a second, silent XP pling 60 units below the first. ShowMission instead
 * builds an Icon from MissionPrefab that follows the mission's vehicle for the mission's duration.
 */
using System;
using IXBERO.Core;
using UnityEngine;


public sealed class IconManager : SingletonMonobehaviour<IconManager>
{
    [Serializable]
    public class PlingSpriteIcon
    {
        public CIGEnums.PlingType Type;
        public String SpriteName;
    }

    [Serializable]
    public class SpeechSpriteIcon
    {
        public CIGEnums.SpeechBaloonType Type;
        public Sprite SpriteName;
    }

    public Transform UI3D;
    public GameObject PlingPrefab;
    public GameObject MissionPrefab;
    /// <summary>
    /// Searched in order and the first match wins, so a type with no entry gives a null sprite
    /// name.
    /// </summary>
    public PlingSpriteIcon[] Plings;
    public SpeechSpriteIcon[] Speeches;

    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void Show(CIGEnums.PlingType icon, String value, Vector3 position)
    {
        Show(icon, value, position, true);
    }

    public void Show(CIGEnums.PlingType icon, String value, Vector3 position, bool playSound)
    {
        var instance = Instantiate(PlingPrefab);

        // Parenting under UI3D puts the pling in that UI hierarchy.
        instance.transform.parent = UI3D;

        var pling = instance.GetComponent<Pling>();

        if (playSound)
        {
            CIGAudioManager.Instance.PlayAudioClip(CIGEnums.AudioClipType.Pling);
        }

        // 3 is the duration in seconds: Pling rises and fades over that time, then destroys
        // itself.
        pling.Show(GetSprite(icon), value, position, 3);
    }

    public void Show(CIGEnums.PlingType icon, String value, String xp, Vector3 position)
    {
        Show(icon, value, position, true);
        // The XP pling sits 60 units lower, e.g. position (0,100,0) gives (0,40,0). It passes
        // playSound false, so the pair plays only one sound.
        Show(CIGEnums.PlingType.XP, xp, position + Vector3.down * 60, false);
    }

    public void ShowMission(CIGFeedbackManager.VehicleWithMission mission)
    {
        var instance = Instantiate(MissionPrefab);

        instance.transform.parent = UI3D;

        var icon = instance.GetComponent<Icon>();

        // The icon's duration is EndTime minus StartTime, e.g. 10 and 25 give 15.
        icon.Show(GetSprite(mission.Mission.MissionType), mission.Vehicle.transform, mission.EndTime - mission.StartTime, mission);
    }

    /// <summary>
    /// Linear scan that returns the first matching entry, ignores any later duplicates, and returns
    /// null when nothing matches.
    /// </summary>
    private String GetSprite(CIGEnums.PlingType forIcon)
    {
        for (int i = 0; i < Plings.Length; i++)
        {
            if (Plings[i].Type == forIcon)
            {
                return Plings[i].SpriteName;
            }
        }

        return null;
    }

    private Sprite GetSprite(CIGEnums.SpeechBaloonType forIcon)
    {
        for (int i = 0; i < Speeches.Length; i++)
        {
            if (Speeches[i].Type == forIcon)
            {
                return Speeches[i].SpriteName;
            }
        }

        return null;
    }
}
