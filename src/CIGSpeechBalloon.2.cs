/*
 * Base speech balloon. Start wires it to the game state, feedback manager, island, achievement
 * manager and stats; IsAvailable decides whether it may be shown; and OnIconClicked stores the
 * click time and ends the mission. Show and click times are kept in the game state as minutes of
 * total play, under configurable property names, and the cooldowns are measured against them.
 * Subclasses override IsAvailable and usually consult this result first, which lets IsNeeded
 * bypass the gift and cooldown checks through a flag.
 */
using System;
using IXBERO.Core;
using LanvoRix;
using UnityEngine;

[Serializable]
public class CIGSpeechBalloon
{
    protected CIGEnums.SpeechBaloonType type;

    [SerializeField]
    protected string spriteName;
    [SerializeField]
    protected string dbLastClickedPropertyName;
    [SerializeField]
    protected string dbLastShownPropertyName;

    /// <summary>
    /// value of current cooldown in minutes
    /// </summary>    
    [SerializeField]
    protected int coolDownAfterClick; // can be 0 or less for no cool down
    /// <summary>
    /// value of current cooldown in minutes
    /// </summary>    
    [SerializeField]
    protected int coolDownAfterShow; // can be 0 or less for no cool down

    protected CIGGameState gameState;
	protected CIGFeedbackManager feedbackManager;
    protected CIGAchievementManager achievementManager;
    protected IsometricIsland island;
    protected CIGGameStats stats;

    public virtual void Start(CIGGameState state, CIGFeedbackManager feedbackManager)
    {
        gameState = state;
        this.feedbackManager = feedbackManager;

        // Requires a root object named Island that has an IsometricIsland component, and the
        // achievement manager must sit on that same object.
        island = GameObject.Find("/Island").GetComponent<IsometricIsland>();
        achievementManager = island.GetComponent<CIGAchievementManager>();
        stats = SingletonMonobehaviour<CIGGameStats>.Instance;
    }

    /// <summary>
    /// Set only for the duration of an IsNeeded read. While it is true, the base IsAvailable
    /// returns true before running the gift and cooldown checks.
    /// </summary>
    private bool _needOnly;

    /// <summary>
    /// Whether the city needs what the balloon asks for, whatever the gifts and the cooldowns say
    /// (the city advisor's question).
    /// </summary>
    public bool IsNeeded
    {
        get
        {
            _needOnly = true;
            try
            {
                return IsAvailable;
            }
            finally
            {
                // The finally block clears the flag even if a subclass check throws, so later
                // IsAvailable reads do not stay in need-only mode.
                _needOnly = false;
            }
        }
    }

    public virtual bool IsAvailable
    {
        get
        {
            if (_needOnly)
            {
                return true;
            }

	        // An active gift hides every balloon that consults this base check.
	        if (achievementManager.CitizenGifts.IsActive)
	        {
				return false;
	        }

            // A value of -1 means no click is recorded. With a cooldown of 10 and the last click
            // at minute 50, the difference at minute 55 is 5, which is below 10, so the balloon
            // stays hidden; at minute 60 it may show.
            if (MinutesPlayedAtLastClick != -1 && coolDownAfterClick > 0)
            {
                if (gameState.TotalMinutesPlayed - MinutesPlayedAtLastClick < coolDownAfterClick)
                    return false;
            }

            if (MinutesPlayedAtLastShown != -1 && coolDownAfterShow > 0)
            {
                if (gameState.TotalMinutesPlayed - MinutesPlayedAtLastShown < coolDownAfterShow)
                    return false;
            }

            return true;
        }
    }

    public virtual long MinutesPlayedAtLastClick
    {
        get
        {
            if (String.IsNullOrEmpty(dbLastClickedPropertyName))
                return -1;
            // value in minutes
            object time = gameState.GetValue(dbLastClickedPropertyName);
            // A missing value is initialised to 0 and -1 is returned this once. Later reads return
            // 0, so the cooldown then counts from minute 0.
            if (time == null)
            {
                gameState.SetValue(dbLastClickedPropertyName, 0L);
                return -1;
            }
            return (long)time;

        }
    }

    public virtual long MinutesPlayedAtLastShown
    {
        get
        {
            if (String.IsNullOrEmpty(dbLastShownPropertyName))
                return -1;
            // value in minutes
            object time = gameState.GetValue(dbLastShownPropertyName);
            if (time == null)
            {
                gameState.SetValue(dbLastShownPropertyName, 0L);
                return -1;
            }
            return (long)time;
        }
    }
    
	public virtual void OnIconClicked(CIGFeedbackManager.VehicleWithMission mission)
    {
        updateTimeLastClicked();
	    feedbackManager.EndMission(mission);
    }


    public virtual void updateTimeLastClicked()
    {
        if (!String.IsNullOrEmpty(dbLastClickedPropertyName))
            gameState.SetValue(dbLastClickedPropertyName, gameState.TotalMinutesPlayed);
    }

    public virtual void updateTimeLastShown()
    {
        if (!String.IsNullOrEmpty(dbLastShownPropertyName))
            gameState.SetValue(dbLastShownPropertyName, gameState.TotalMinutesPlayed);
    }

    protected int GetUnlockLevel(string building)
    {
        // Looks up the building prefab by name; the prefab must exist and carry a CIGBuilding
        // component.
        return island.gameobjectManager.GetPrefabWithName(building).GetComponent<CIGBuilding>().unlockLevel;
    }

    public CIGEnums.SpeechBaloonType MissionType
    {
        get { return type; }
    }

    public string SpriteName
    {
        get { return spriteName; }
    }
}
