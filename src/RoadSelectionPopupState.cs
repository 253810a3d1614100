using UnityEngine;

public class RoadSelectionPopupState : PopupBaseState
{
    //------------------------------------------------------------------
    public GameObject roadPrefab;
    public GameObject walkwayPrefab;
    public GameObject riverPrefab;
    public GameObject railPrefab;

    //------------------------------------------------------------------
    private CityIsland Island;

    //------------------------------------------------------------------
    public override void Init()
    {
        base.Init();

        // Get the island if existing
        GameObject island = GameObject.Find("/Island");
        if (island != null)
        {
            Island = island.GetComponent<CityIsland>();
            // A missing component is only logged, and Island then stays null.
            if (Island == null)
            {
                Debug.LogWarning(string.Format("{0} has no CityIsland", island.name));
            }
        }
        else
        {
            Debug.LogWarning(string.Format("/Island not found"));
        }
    }

    //------------------------------------------------------------------
    /// <summary>
    /// Called when the road type button has been clicked.
    /// </summary>
    public void RoadClicked()
    {
        // Road building starts in the close callback, only once the popup has finished closing.
        // The other three handlers differ only in the prefab.
        ClosePopup(delegate()
        {
            Island.StartBuildingRoad(roadPrefab);
        });
    }

    //------------------------------------------------------------------
    /// <summary>
    /// Called when the walkway type button has been clicked.
    /// </summary>
    public void WalkwayClicked()
    {
        ClosePopup(delegate()
        {
            Island.StartBuildingRoad(walkwayPrefab);
        });
    }

    //------------------------------------------------------------------
    /// <summary>
    /// Called when the river type button has been clicked.
    /// </summary>
    public void RiverClicked()
    {
        ClosePopup(delegate()
        {
            Island.StartBuildingRoad(riverPrefab);
        });
    }

    //------------------------------------------------------------------
    /// <summary>
    /// Called when the rail type button has been clicked.
    /// </summary>
    public void RailClicked()
    {
        ClosePopup(delegate()
        {
            Island.StartBuildingRoad(railPrefab);
        });
    }

    //------------------------------------------------------------------
}
