using System;
using LanvoRix;
using UnityEngine;

/// <summary>
/// The island's land in purchasable blocks: BlocksU × BlocksV blocks of blockSizeU × blockSizeV
/// cells that tile the grid from cell (0, 0), so block (U, V) starts at cell
/// (U * blockSizeU, V * blockSizeV).
/// </summary>
public class CIGExpansions : MonoBehaviour
{
    /// <summary>
    /// One block of land, which the player unlocks to build on it.
    /// </summary>
    public class ExpansionBlock
    {
        public ExpansionBlock(int u, int v, GridIndex origin, GridSize size)
        {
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
        /// Whether the block may be unlocked now.
        /// </summary>
        public bool CanUnlock
        {
            get { throw new NotImplementedException(); }
        }

        /// <summary>
        /// The part of the block's cells that can be built on, 0 to 1.
        /// </summary>
        public float AvailableFraction
        {
            get { throw new NotImplementedException(); }
        }

        /// <summary>
        /// The part of the block's cells that can be seen, 0 to 1.
        /// </summary>
        public float VisibleFraction
        {
            get { throw new NotImplementedException(); }
        }

        public Currencies CalculatePrice()
        {
            throw new NotImplementedException();
        }
    }

    public int blocksU;
    public int blocksV;
    public int blockSizeU;
    public int blockSizeV;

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
    /// Made at first use, so the scene's layout fields are set by then.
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
                        _blocks[u, v] = new ExpansionBlock(u, v, new GridIndex(u * blockSizeU, v * blockSizeV), new GridSize(blockSizeU, blockSizeV));
                    }
                }
            }
            return _blocks;
        }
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
        block.Unlocked = true;
        ((CIGBuilder)IsometricIsland.Current(this).builder).ExpansionBlockDidUnlock(this, block);
    }

    /// <summary>
    /// Counts one newly unlocked cell of the element type.
    /// </summary>
    public void DidUnlockTileWithType(int type)
    {
        throw new NotImplementedException();
    }
}
