/*
 * Places the island's special buildings at startup and later removes duplicates of them. Start
 * builds two hydro stations and a dam on fixed grid cells that are still empty. If no trading
 * center or currency exchange office exists, it builds one, first moving the target cell 10 steps
 * along one axis while the cell lies in an unlocked expansion block. CheckAndRemoveDoubleSpecials
 * reduces the trading centers, exchange offices and world banks pairwise. Each comparison keeps
 * the better building and destroys the other through the island builder.
 */
using IXBERO.Core;
using System.Collections.Generic;
using UnityEngine;
using LanvoRix;

public sealed class CIGSpecialBuildingsManager : SingletonMonobehaviour<CIGSpecialBuildingsManager>
{
    public GameObject HydroStationPrefab;
    public GameObject HooverDamPrefab;
    public GameObject TradingCenterPrefab;
    public GameObject CurrencyExchangeOfficePrefab;
    public CIGExpansions expansions;
    void Start()
    {
        var island = IsometricIsland.Current(this);

        var hstationsList = new List<GridIndex>();
        hstationsList.Add(new GridIndex(21, 71));
        hstationsList.Add(new GridIndex(21, 62));
        foreach (var index in hstationsList)
        {
            // A building is placed only when the cell holds no tile and its prefab is assigned.
            var hydroStation = island.grid[index].Tile;
            if (hydroStation == null && HydroStationPrefab != null)
                island.builder.BuildAt(HydroStationPrefab, index, false, true);
        }


        var hooverTile = new GridIndex(19, 35);
        var hooverDam = island.grid[hooverTile].Tile;
        if (hooverDam == null && HooverDamPrefab != null)
            island.builder.BuildAt(HooverDamPrefab, hooverTile, false, true);

        bool tradingCenterExists = FindObjectOfType<CIGTradingCenter>() != null;
        if (!tradingCenterExists && TradingCenterPrefab != null)
        {
            var tcTile = new GridIndex(42, 49);
            // For example, if (42,49) is unlocked the cell moves to (42,39), and building happens
            // at the first cell that is locked or has no expansion block.
            while(IsUnlocked(tcTile))
            {
                tcTile.v -= 10;
            }
            island.builder.BuildAt(TradingCenterPrefab, tcTile, false, true);
            tradingCenterExists = true;
        }

        bool ceoExists = FindObjectOfType<CIGCurrencyExchangeOffice>() != null;
        if (!ceoExists && CurrencyExchangeOfficePrefab != null)
        {
            var ceoTile = new GridIndex(52, 69);
            // This works like the trading center search, but it moves along u: (52,69), then
            // (62,69), and so on.
            while (IsUnlocked(ceoTile))
            {
                ceoTile.u += 10;
            }
            island.builder.BuildAt(CurrencyExchangeOfficePrefab, ceoTile, false, true);
            ceoExists = true;
        }


    }

    public void CheckAndRemoveDoubleSpecials()
    {
        //check Trading Center
        var centers = FindObjectsOfType(typeof(CIGTradingCenter)) as CIGTradingCenter[];
        var ceos = FindObjectsOfType(typeof(CIGCurrencyExchangeOffice)) as CIGCurrencyExchangeOffice[];
        var banks = FindObjectsOfType(typeof(CIGWorldBank)) as CIGWorldBank[];
        
        // The survivor of each comparison meets the next entry. With A, B and C, the winner of A
        // against B faces C, so exactly one building remains and every loser is destroyed.
        if (centers.Length > 1)
        {
            CIGBuilding newCenter = centers[0];
            for (var i = 1; i < centers.Length; i++)
            {
                newCenter = RemoveDoubleBuilding(newCenter, centers[i]);
            }
        }

        if (ceos.Length > 1)
        {


            var newCeo = ceos[0];
            for (var i = 1; i < ceos.Length; i++)
            {
                newCeo = RemoveDoubleCurrencyExchangeOffice(newCeo, ceos[i]);
            }

        }

        if (banks.Length > 1)
        {
            CIGBuilding newCenter = banks[0];
            for (var i = 1; i < banks.Length; i++)
            {
                newCenter = RemoveDoubleBuilding(newCenter, banks[i]);
            }
        }


    }

    /// <summary>
    /// The comparison is strict. Equal levels with neither building upgrading, or equal remaining
    /// upgrade times, return false both ways.
    /// </summary>
    private bool AIsBetterThenB(CIGBuilding A, CIGBuilding B)
    {
        //lvl > lvl
        if (A.CurrentLevel > B.CurrentLevel)
            return true;

        if (A.CurrentLevel == B.CurrentLevel)
        {
            //U > C
            if (A.IsUpgrading && !B.IsUpgrading)
                return true;

            //U U time < time
            if (A.IsUpgrading && B.IsUpgrading)
            {
                if (A.UpgradeTimeLeft < B.UpgradeTimeLeft)
                    return true;
            }

        }
        return false;

    }
    /// <summary>
    /// Level and upgrade ranking come first. Only on a tie there does the exchanging state decide:
    /// an exchanging office beats an idle one, and the shorter remaining exchange wins.
    /// </summary>
    private CIGCurrencyExchangeOffice RemoveDoubleCurrencyExchangeOffice(CIGCurrencyExchangeOffice ceo1, CIGCurrencyExchangeOffice ceo2)
    {
        if (AIsBetterThenB(ceo1, ceo2))
        {
            RemoveSpecial(ceo2.gameObject);
            return ceo1;
        }

        if (AIsBetterThenB(ceo2, ceo1))
        {
            RemoveSpecial(ceo1.gameObject);
            return ceo2;
        }

        // U > C
        if (ceo1.IsExchanging && !ceo2.IsExchanging)
        {
            RemoveSpecial(ceo2.gameObject);
            return ceo1;
        }


        // C > U
        if (!ceo1.IsExchanging && ceo2.IsExchanging)
        {
            RemoveSpecial(ceo1.gameObject);
            return ceo2;
        }

        // U U time1<time2
        if (ceo1.IsExchanging && ceo2.IsExchanging)
        {
            // Equal exchange times fall to the else branch, which removes ceo1.
            if (ceo1.ExchangeTimeLeft < ceo2.ExchangeTimeLeft)
            {
                RemoveSpecial(ceo2.gameObject);
                return ceo1;
            }
            else
            {
                RemoveSpecial(ceo1.gameObject);
                return ceo2;
            }
        }

        // When nothing tells the two apart, ceo1 is removed, so in the fold a later office wins
        // the tie.
        RemoveSpecial(ceo1.gameObject);
        return ceo2;

    }
    private CIGBuilding RemoveDoubleBuilding(CIGBuilding b1, CIGBuilding b2)
    {
        if (AIsBetterThenB(b1, b2))
        {
            RemoveSpecial(b2.gameObject);
            return b1;
        }

        if (AIsBetterThenB(b2, b1))
        {
            RemoveSpecial(b1.gameObject);
            return b2;
        }

        // On a full tie b1 is destroyed and b2 is kept.
        RemoveSpecial(b1.gameObject);
        return b2;

    }
    private void RemoveSpecial(GameObject gameObject)
    {
        // The GameObject is expected to carry a GridTile for the builder to destroy.
        IsometricIsland.Current(this).builder.DestroyTile(gameObject.GetComponent<GridTile>());

    }

    private bool IsUnlocked(GridIndex index)
    {
        CIGExpansions.ExpansionBlock block = expansions.GetBlockForIndex(index);
        // A cell outside every expansion block counts as locked, which ends the placement loops in
        // Start.
        if (block == null)
        {
            return false;
        }
        return block.Unlocked;
    }
}
