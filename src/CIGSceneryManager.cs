/*
 * Scatters decorative scenery prefabs on free Space tiles of the island grid and keeps adding a
 * few over time. On the first run, Start places initialSceneryCount pieces and stores a flag in
 * gameState. On every later run it thins the existing scenery instead, removing pieces that crowd
 * buy signs or each other. After 25 seconds a coroutine checks every five minutes how many whole
 * four-hour periods have passed since a stored timestamp, and places that many pieces, at most
 * five.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System;
using UnityEngine;

[RequireComponent(typeof(LanvoRix.IsometricIsland))]
public class CIGSceneryManager : MonoBehaviour
{
    public CIGGameState gameState;
    public GameObject[] sceneryPrefabs;
    public const string SceneryTimestampKey = "SceneryTimestamp";
    public const string InitialSceneryPlacedKey = "InitialSceneryPlaced";
    public int initialSceneryCount = 50;
    private HashSet<string> prefabNames = new HashSet<string>();

    void Awake()
    {
        foreach (var go in sceneryPrefabs)
        {
            prefabNames.Add(go.name);
        }
    }

    void Start()
    {
        if (!PlaceInitialScenery())
        {
            RemoveScenery();
        }
        StartHourlyChecks();
    }

    /// <summary>
    /// Returns true only when it placed scenery during this call, which tells Start to skip the
    /// thinning.
    /// </summary>
    private bool PlaceInitialScenery()
    {
        var placedObj = gameState.GetValue(InitialSceneryPlacedKey);
        var placed = (placedObj == null) ? false : (bool)placedObj;

        if (!placed)
        {
            InstantiateScenery(initialSceneryCount);
            gameState.SetValue(InitialSceneryPlacedKey, true);
        }
        return !placed;
    }

    /// <summary>
    /// First it marks the 8 neighbours of every buy sign as blocked. It then walks the scenery in
    /// FindObjectsOfType order: a piece on a blocked cell is destroyed, while a surviving piece
    /// blocks the 24 cells of the 5x5 square around it. For example, with pieces at (10,10) and
    /// (11,12), if (10,10) is visited first, then (11,12) lies within two cells and is destroyed.
    /// StartImport and FinishImport bracket the destructions.
    /// </summary>
    void RemoveScenery()
    {
        LanvoRix.IsometricIsland gs = LanvoRix.IsometricIsland.Current(this);
        var grid = gs.grid;
        HashSet<LanvoRix.GridIndex> spaceIndices = new HashSet<LanvoRix.GridIndex>();
        grid.StartImport();
        foreach (var buySign in GameObject.FindObjectsOfType<CIGBuySign>())
        {
            var tile = buySign.tile;
            for (int u = -1; u <= 1; u++)
            {
                for (int v = -1; v <= 1; v++)
                {
                    if (u == 0 && v == 0)
                        continue;
                    LanvoRix.GridIndex index = new LanvoRix.GridIndex(tile.index.u + u, tile.index.v + v);
                    spaceIndices.Add(index);
                }
            }
        }
        foreach (var scenery in GameObject.FindObjectsOfType<CIGScenery>())
        {
            var tile = scenery.Tile;
            if (spaceIndices.Contains(tile.index))
            {
                gs.builder.DestroyTile(tile);
            }
            else
            {
                for (int u = -2; u <= 2; u++)
                {
                    for (int v = -2; v <= 2; v++)
                    {
                        if (u == 0 && v == 0)
                            continue;

                        var index = new LanvoRix.GridIndex(tile.index.u + u, tile.index.v + v);
                        spaceIndices.Add(index);
                    }
                }
            }
        }
        grid.FinishImport();
    }

    /// <summary>
    /// Collects every free Space tile, then draws tiles at random without replacement. No two
    /// pieces share a tile, and placement stops early when the tiles run out. Each piece gets a
    /// random prefab and a coin-flip bool m.
    /// </summary>
    void InstantiateScenery(int count)
    {
        if (count <= 0 || sceneryPrefabs == null || sceneryPrefabs.Length == 0)
            return;

        var gs = LanvoRix.IsometricIsland.Current(this);
        var grid = gs.grid;
        var size = grid.Size;
        var spaceIndices = new List<LanvoRix.GridIndex>(size.u * size.v);
        for (int v = 0; v < size.v; v++)
        {
            for (int u = 0; u < size.u; u++)
            {
                var index = new LanvoRix.GridIndex(u, v);
                var element = grid[index];
                if (element.Type == LanvoRix.IsometricGridTileType.Space && element.Tile == null)
                    spaceIndices.Add(index);
            }
        }

        for (int i = 0; i < count && spaceIndices.Count > 0; i++)
        {
            var index = UnityEngine.Random.Range(0, spaceIndices.Count);
            var gridIndex = spaceIndices[index];
            spaceIndices.RemoveAt(index);
            var prefab = sceneryPrefabs[UnityEngine.Random.Range(0, sceneryPrefabs.Length)];
            bool m = UnityEngine.Random.value >= 0.5f;
            gs.builder.BuildAt(prefab, gridIndex, m, true);
        }
    }

    private void PrefabRegistrationRequest(LanvoRix.GameObjectManager manager)
    {
        foreach (var go in sceneryPrefabs)
        {
            manager.Register(go);
        }
    }

    private void StartHourlyChecks()
    {
        StartCoroutine(HourlyCheckRoutine());
    }

    /// <summary>
    /// Waits 25 seconds once, then checks every 300 seconds.
    /// </summary>
    private IEnumerator HourlyCheckRoutine()
    {
        yield return new WaitForSeconds(25f);

        while (true)
        {
            DoHourlyCheck();
            yield return new WaitForSeconds(60f * 5f);
        }
    }

    /// <summary>
    /// The first call only stores the current UTC time. Later calls count whole four-hour blocks
    /// since that time, so 9 hours gives 2 pieces and several days still give 5. The timestamp is
    /// reset only when something is placed, so shorter gaps add up across checks.
    /// </summary>
    private void DoHourlyCheck()
    {
        var obj = gameState.GetValue(SceneryTimestampKey);
        var timestamp = (string)obj;
        if (obj == null)
        {
            gameState.SetValue(SceneryTimestampKey, DateTime.UtcNow.ToString("yyyyMMddHHmmss"));
        }
        else
        {
            var culture = System.Globalization.CultureInfo.InvariantCulture;
            // ParseExact gives an Unspecified kind, but Subtract ignores the kind, so the stored
            // UTC text compares correctly with UtcNow.
            var time = DateTime.ParseExact(timestamp, "yyyyMMddHHmmss", culture);
            var diff = DateTime.UtcNow.Subtract(time).TotalSeconds;

            var hours = (int)(diff / (4 * 60 * 60));

            // Clamp to 5, in case users are hacking!
            hours = Mathf.Min(5, hours);

            if (hours > 0)
            {
                InstantiateScenery(hours);
                gameState.SetValue(SceneryTimestampKey, DateTime.UtcNow.ToString("yyyyMMddHHmmss"));
            }
        }
    }
}
