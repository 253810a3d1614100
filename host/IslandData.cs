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
        /// One string per row v, one digit per cell u: the cell type (0 water, 1 road land,
        /// 2 building land); '-' is outside the island.
        /// </summary>
        public string[] Terrain;

        /// <summary>How many rocks and trees a new island gets.</summary>
        public int SceneryCount;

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
            char c = Terrain[v][u];
            return c == '-' ? -1 : c - '0';
        }

        public static IslandData Load()
        {
            TextAsset text = Resources.Load("Island") as TextAsset;
            if (text == null)
            {
                throw new InvalidOperationException("Resources/Island.json is missing");
            }
            JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true, PropertyNameCaseInsensitive = true };
            IslandData data = JsonSerializer.Deserialize<IslandData>(text.text, options);
            if (data.Terrain.Length != data.SizeV || Array.Exists(data.Terrain, row => row.Length != data.SizeU))
            {
                throw new InvalidOperationException("Island.json: the terrain must be " + data.SizeV + " rows of " + data.SizeU + " cells");
            }
            return data;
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
