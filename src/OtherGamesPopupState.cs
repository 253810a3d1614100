/*
 * Fills a scrolling grid with one item for each promoted game that is not yet installed on the
 * device. Init sets up ssGames with the package name and the native callbacks for opening a store
 * page and checking installation, then requests the game list. The list arrives through a callback
 * that hands the array to PopulateGrid, which creates the items under Grid and then resets the
 * view's scroll position.
 */
using UnityEngine;
using IXBERO;

public class OtherGamesPopupState : PopupBaseState
{
    //------------------------------------------------------------------
    [SerializeField]
    private IXBERO.Promo.QuanoTroGames ssGames;

    //------------------------------------------------------------------
    [SerializeField]
    private GameObject OtherGameItemPrefab;

    //------------------------------------------------------------------
    [SerializeField]
    private UIGrid Grid;

    //------------------------------------------------------------------
    public override void Init()
    {
        base.Init();

        var native = LanvoRix.Singleton<LanvoRix.MultiplatformManager>.Instance.NativeBindings;
        ssGames.Initialise(CIGGameConstants.PackageName, native.OpenAppInStore, native.IsAppInstalled);

        ssGames.GetMoreGamesList(false, delegate(IXBERO.Promo.QuanoTroGame[] moreGames)
        {
            PopulateGrid(moreGames);
        }
        , true);
    }

    //------------------------------------------------------------------
    private void PopulateGrid(IXBERO.Promo.QuanoTroGame[] games)
    {
        for (int i= 0 ; i < games.Length ; i++)
        {
            if (games[i].IsInstalled == false)
            {
                GameObject item = (GameObject)GameObject.Instantiate(OtherGameItemPrefab);
                // The name is the game's index in the full array, padded to two digits (index 3
                // becomes "03"), so skipped installed games leave gaps in the numbering.
                item.name = i.ToString("D2");
                item.transform.SetParent(this.Grid.transform);
                // SetParent keeps the world transform by default, which can change the local
                // scale, so the scale is reset to one after parenting.
                item.transform.localScale = UnityEngine.Vector3.one;
                OtherGameItem otherItem = item.GetComponent<OtherGameItem>();
                otherItem.Init(games[i]);
            }
        }
        ((OtherGamesPopupView)View).Scrollview.ResetPosition();
    } 

    //------------------------------------------------------------------    
}
