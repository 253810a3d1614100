using System;
using System.Collections.Generic;
using CIGEnums;
using IXBERO.Storage;
using LanvoRix;
using UnityEngine;

/// <summary>
/// The island's land in purchasable blocks: BlocksU × BlocksV blocks of blockSizeU × blockSizeV
/// cells that tile the grid from cell (0, 0), so block (U, V) starts at cell
/// (U * blockSizeU, V * blockSizeV). Block (U, V) has the number V * blocksU + U; the numbers of
/// the unlocked blocks are saved in Game storage, and a new game starts with unlockedBlocks.
/// </summary>
public class CIGExpansions : MonoBehaviour
{
    /// <summary>
    /// One block of land, which the player unlocks to build on it.
    /// </summary>
    public class ExpansionBlock
    {
        private readonly CIGExpansions _expansions;

        public ExpansionBlock(CIGExpansions expansions, int u, int v, GridIndex origin, GridSize size)
        {
            _expansions = expansions;
            U = u;
            V = v;
            Origin = origin;
            Size = size;
        }

        /// <summary>
        /// The block's column among the blocks.
        /// </summary>
        public int U { get; private set; }

        /// <summary>
        /// The block's row among the blocks.
        /// </summary>
        public int V { get; private set; }

        /// <summary>
        /// The block's first cell.
        /// </summary>
        public GridIndex Origin { get; private set; }

        /// <summary>
        /// The block's size in cells.
        /// </summary>
        public GridSize Size { get; private set; }

        public bool Unlocked { get; internal set; }

        /// <summary>
        /// Whether the block may be unlocked now: it is locked and borders an unlocked block on
        /// one of its four sides.
        /// </summary>
        public bool CanUnlock
        {
            get
            {
                return !Unlocked && (_expansions.IsUnlocked(U - 1, V) || _expansions.IsUnlocked(U + 1, V)
                                     || _expansions.IsUnlocked(U, V - 1) || _expansions.IsUnlocked(U, V + 1));
            }
        }

        /// <summary>
        /// The part of the block's cells that can be built on (land: road or building land),
        /// 0 to 1.
        /// </summary>
        public float AvailableFraction
        {
            get { return FractionOfCells(1); }
        }

        /// <summary>
        /// The part of the block's cells that can be seen (on the island: land or water), 0 to 1.
        /// </summary>
        public float VisibleFraction
        {
            get { return FractionOfCells(0); }
        }

        private float FractionOfCells(int minimumType)
        {
            IsometricGrid grid = IsometricIsland.Current(_expansions).grid;
            int count = 0;
            for (int v = Origin.v; v < Origin.v + Size.v; ++v)
            {
                for (int u = Origin.u; u < Origin.u + Size.u; ++u)
                {
                    GridElement element = grid[u, v];
                    if (element != null && element.Type >= minimumType)
                    {
                        count++;
                    }
                }
            }
            return Size.u * Size.v > 0 ? (float)count / (Size.u * Size.v) : 0f;
        }

        /// <summary>
        /// blockCashPrice, times FactorForExpansionCostsCash for each block bought before, in
        /// cash or its worth in gold.
        /// </summary>
        public Currencies CalculatePrice()
        {
            CIGVariables variables = CIGVariables.Instance;
            decimal cash = _expansions.blockCashPrice;
            int bought = -(_expansions.unlockedBlocks ?? new int[0]).Length;
            foreach (ExpansionBlock block in _expansions.Blocks)
            {
                bought += block.Unlocked ? 1 : 0;
            }
            for (int i = 0; i < bought; ++i)
            {
                cash *= variables.FactorForExpansionCostsCash;
            }
            cash = Math.Round(cash);
            return new Currencies("Cash", cash, "Gold", variables.TranslateCashToGold(cash));
        }
    }

    public int blocksU;
    public int blocksV;
    public int blockSizeU;
    public int blockSizeV;

    /// <summary>
    /// The numbers (V * blocksU + U) of the blocks unlocked in a new game.
    /// </summary>
    public int[] unlockedBlocks;

    /// <summary>
    /// The cash price of the first block bought (ExpansionBlock.CalculatePrice).
    /// </summary>
    public decimal blockCashPrice;

    /// <summary>
    /// Stands in the middle of each block that can be bought; a tap on it offers the block.
    /// </summary>
    public GameObject buySignPrefab;

    /// <summary>
    /// The gold in the chest that a bought block's sign leaves behind.
    /// </summary>
    public decimal chestGold;

    private const string StorageKey = "Expansions";

    private readonly Dictionary<ExpansionBlock, CIGBuySign> _signs = new Dictionary<ExpansionBlock, CIGBuySign>();

    private ExpansionBlock[,] _blocks;

    public int BlocksU
    {
        get { return blocksU; }
    }

    public int BlocksV
    {
        get { return blocksV; }
    }

    /// <summary>
    /// Made at first use, so the scene's layout fields are set by then. The blocks unlocked in
    /// the saved game (or, in a new game, unlockedBlocks) are unlocked with their cells.
    /// </summary>
    private ExpansionBlock[,] Blocks
    {
        get
        {
            if (_blocks == null)
            {
                _blocks = new ExpansionBlock[blocksU, blocksV];
                for (int v = 0; v < blocksV; ++v)
                {
                    for (int u = 0; u < blocksU; ++u)
                    {
                        _blocks[u, v] = new ExpansionBlock(this, u, v, new GridIndex(u * blockSizeU, v * blockSizeV), new GridSize(blockSizeU, blockSizeV));
                    }
                }
                object saved;
                Storage.Get(StorageLifecycle.Game).GetDictionary(StorageKey).TryGetValue("unlocked", out saved);
                List<int> unlocked = new List<int>(unlockedBlocks ?? new int[0]);
                if (saved is List<object>)
                {
                    unlocked = ((List<object>)saved).ConvertAll(number => (int)number);
                }
                IsometricGrid grid = IsometricIsland.Current(this).grid;
                foreach (int number in unlocked)
                {
                    ExpansionBlock block = GetBlockWithNumber(number);
                    if (block == null || block.Unlocked)
                    {
                        continue;
                    }
                    block.Unlocked = true;
                    for (int v = block.Origin.v; v < block.Origin.v + block.Size.v; ++v)
                    {
                        for (int u = block.Origin.u; u < block.Origin.u + block.Size.u; ++u)
                        {
                            GridElement element = grid[u, v];
                            if (element != null)
                            {
                                element.Unlocked = true;
                            }
                        }
                    }
                }
            }
            return _blocks;
        }
    }

    private ExpansionBlock GetBlockWithNumber(int number)
    {
        if (number < 0 || blocksU <= 0 || number >= blocksU * blocksV)
        {
            return null;
        }
        return _blocks[number % blocksU, number / blocksU];
    }

    private bool IsUnlocked(int u, int v)
    {
        return u >= 0 && v >= 0 && u < blocksU && v < blocksV && Blocks[u, v].Unlocked;
    }

    public ExpansionBlock GetBlock(int u, int v)
    {
        return Blocks[u, v];
    }

    /// <summary>
    /// The block holding the cell, or null for a cell outside every block.
    /// </summary>
    public ExpansionBlock GetBlockForIndex(GridIndex index)
    {
        if (index.u < 0 || index.v < 0 || blockSizeU <= 0 || blockSizeV <= 0)
        {
            return null;
        }
        int u = index.u / blockSizeU;
        int v = index.v / blockSizeV;
        if (u >= blocksU || v >= blocksV)
        {
            return null;
        }
        return Blocks[u, v];
    }

    /// <summary>
    /// Unlocks the block, paid with pricePaid (empty for a free unlock), and tells the builder,
    /// which marks and recolours its cells and reports each through DidUnlockTileWithType.
    /// </summary>
    public void UnlockBlock(ExpansionBlock block, Currencies pricePaid)
    {
        if (block.Unlocked)
        {
            return;
        }
        block.Unlocked = true;
        List<object> unlocked = new List<object>();
        foreach (ExpansionBlock each in Blocks)
        {
            if (each.Unlocked)
            {
                unlocked.Add(each.V * blocksU + each.U);
            }
        }
        Storage.Get(StorageLifecycle.Game).GetDictionary(StorageKey)["unlocked"] = unlocked;
        ((CIGBuilder)IsometricIsland.Current(this).builder).ExpansionBlockDidUnlock(this, block);
        CIGBuySign sign;
        if (_signs.TryGetValue(block, out sign))
        {
            _signs.Remove(block);
            sign.Buy(PlingType.Gold, "Gold", chestGold);
            IsometricIsland.Current(this).builder.DestroyTile(sign.tile);
        }
        PlaceBuySigns();
    }

    /// <summary>
    /// After the builder has put back the saved tiles, signs included.
    /// </summary>
    private void Start()
    {
        PlaceBuySigns();
    }

    /// <summary>
    /// Gives each block that can be unlocked now a buy sign in its middle (the saved one, or a
    /// new one), whose tap opens BuyExpansionPopupState for the block.
    /// </summary>
    private void PlaceBuySigns()
    {
        IsometricIsland island = IsometricIsland.Current(this);
        foreach (ExpansionBlock block in Blocks)
        {
            if (buySignPrefab == null || !block.CanUnlock || _signs.ContainsKey(block))
            {
                continue;
            }
            GridIndex middle = new GridIndex(block.Origin.u + block.Size.u / 2, block.Origin.v + block.Size.v / 2);
            GridTile tile = island.grid[middle].Tile;
            if (tile == null || tile.GetComponent<CIGBuySign>() == null)
            {
                tile = island.builder.BuildAt(buySignPrefab, middle, false, true);
            }
            ExpansionBlock offered = block;
            _signs[block] = tile.GetComponent<CIGBuySign>();
            Clickable.Instance(tile).OnClickEvent += target => PopupManager.Instance.RequestFirstPopup<BuyExpansionPopupState>(state => ((BuyExpansionPopupState)state).Block = offered);
        }
    }

    private void PrefabRegistrationRequest(GameObjectManager manager)
    {
        manager.Register(buySignPrefab);
    }

    /// <summary>
    /// Told of each newly unlocked cell. The unlocked land is counted from the grid's elements
    /// when asked (CIGGameStats.NumberOfUnlockedLandElements), so nothing is kept here.
    /// </summary>
    public void DidUnlockTileWithType(int type)
    {
    }
}
