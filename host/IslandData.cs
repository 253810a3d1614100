using System;
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// The island scene's values, from Resources/Island.json: the grid's terrain, the expansion
    /// blocks (and which are open from the start) and the building, road and scenery prefabs.
    /// </summary>
    public sealed class IslandData
    {
        /// <summary>Cells of one expansion block, [u, v].</summary>
        public int[] BlockSize;

        /// <summary>Number of blocks, [u, v]; the grid is BlockSize × Blocks cells.</summary>
        public int[] Blocks;

        /// <summary>The blocks [u, v] that are open on a new island.</summary>
        public int[][] Unlocked;

        /// <summary>
        /// A pattern repeated over the grid: one string per row v, one digit per cell u, the cell
        /// type (0 water, 1 road land, 2 building land).
        /// </summary>
        public string[] Terrain;

        /// <summary>Rectangles of water laid over the pattern, [u0, v0, u1, v1] inclusive.</summary>
        public int[][] Water;

        /// <summary>The cash price of the first block bought.</summary>
        public decimal BlockCashPrice;

        /// <summary>The gold in the chest a bought block's buy sign leaves.</summary>
        public decimal ChestGold;

        /// <summary>How many rocks and trees a new island gets.</summary>
        public int SceneryCount;

        /// <summary>The bridge the builder lays over the river when a block is bought, and the buy sign.</summary>
        public PrefabData Bridge;
        public PrefabData BuySign;

        /// <summary>
        /// The buildings CIGSpecialBuildingsManager places at their fixed cells, in its order: the
        /// hydro station, the dam, the trading center, the exchange office.
        /// </summary>
        public PrefabData[] Specials;

        /// <summary>The speech balloons' settings (sprite, cooldowns and where they are kept), by CIGFeedbackManager field.</summary>
        public Dictionary<string, JsonElement> Balloons;

        public PrefabData[] Buildings;
        public PrefabData[] Roads;
        public PrefabData[] Scenery;

        /// <summary>Cars, pedestrians, boats, trains; each goes to the traffic field its Slot names.</summary>
        public PrefabData[] Vehicles;

        public int SizeU
        {
            get { return BlockSize[0] * Blocks[0]; }
        }

        public int SizeV
        {
            get { return BlockSize[1] * Blocks[1]; }
        }

        /// <summary>The type of cell (u, v).</summary>
        public int CellType(int u, int v)
        {
            if (Array.Exists(Water, w => u >= w[0] && v >= w[1] && u <= w[2] && v <= w[3]))
            {
                return 0;
            }
            string row = Terrain[v % Terrain.Length];
            return row[u % row.Length] - '0';
        }

        public static IslandData Load()
        {
            TextAsset text = Resources.Load("Island") as TextAsset;
            if (text == null)
            {
                throw new InvalidOperationException("Resources/Island.json is missing");
            }
            JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true, PropertyNameCaseInsensitive = true };
            return JsonSerializer.Deserialize<IslandData>(text.text, options);
        }
    }

    /// <summary>
    /// One prefab: its name (also its localization key), the game class that makes it what it is,
    /// its footprint and the cell type it stands on (not for vehicles), values for the class's
    /// fields, and for a vehicle the CIGVehicleManager field it goes to.
    /// </summary>
    public sealed class PrefabData
    {
        public string Name;
        public string Class;
        public int[] Size = { 1, 1 };
        public int GridType = 2;
        public bool CanMirror = true;
        public Dictionary<string, JsonElement> Fields;
        public string Slot;
    }
}
