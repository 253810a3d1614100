using UnityEngine;
using LanvoRix;
using IXBERO.Scheduling;
using System.Collections;
using IXBERO.Core;

/// @ingroup World
/// @brief On-screen indicator that displays the cash profit status of @see CIGCommercialBuilding
[RequireComponent(typeof(SpriteRenderer), typeof(BoxCollider2D))] 
public class CashProfitIcon : MonoBehaviour 
{
    
    #region Private Attributes
    
    /// <summary>
    /// The sprites to display when the profit potential is maxed.
    /// </summary>
    [SerializeField] 
    private Sprite[] _greenCashSprites;
    
    /// <summary>
    /// The sprites to display when the profit potential is not maxed.
    /// </summary>
    [SerializeField] 
    private Sprite[] _redCashSprites;
    
    /// <summary>
    /// The <see cref="SpriteRenderer"/> component on this instance.
    /// </summary>
    [SerializeField] 
    private SpriteRenderer _sRenderer;
    
    /// <summary>
    /// The <see cref="BoxCollider2D"/> component on this instance.
    /// </summary>
    [SerializeField] 
    private BoxCollider2D _boxCollider;
    
    /// <summary>
    /// The <see cref="CIGCommercialBuilding"/> component that has paired with this
    /// icon for button input.
    /// </summary>
    private CIGCommercialBuilding _pairedBuilding;

    /// <summary>
    /// The parent <see cref="IsometricIsland"/>
    /// </summary>
    private IsometricIsland _island;
    
    /// <summary>
    /// The tile the building is lying on.
    /// </summary>
    private GridTile _gridTile;
    
    /// <summary>
    /// Whether or not the tile is hidden.</summary>
    private bool             _hidden;
    
    /// <summary>
    /// The coroutine that updates the icon sprite.
    /// </summary>
    private IEnumerator _updateIconRoutine;

    #endregion
    
    #region MonoBehaviour
    
    /// <summary>
    /// Initialize the cash profit icon.
    /// </summary>
    private void Start()
    {
        _pairedBuilding = transform.GetComponentInParent<CIGCommercialBuilding>();
        // With its default argument this starts the update loop, and any loop already running is
        // stopped first, so only one runs per icon.
        StopUpdateIconRoutine();
        _island = IsometricIsland.Current(this);
        _gridTile = _pairedBuilding.Tile;
        _hidden = _gridTile.hidden;
        
        // Call UpdateIconVisibility() in case the tile is already hidden.
        UpdateIconVisibility(_hidden);
        
        // Add event handlers.
        _gridTile.HiddenEvent += HandleHiddenEvent;
    }

    /// <summary>
    /// Handle destruction of this instance.
    /// </summary>
    private void OnDestroy()
    {

        if(_gridTile != null)
        {
            _gridTile.HiddenEvent -= HandleHiddenEvent;
        }
            
        // During teardown the scheduler may already be gone. The false argument keeps destruction
        // from starting a new loop.
        if(Scheduler.IsAvailable)
        {
            StopUpdateIconRoutine(false);
        }
    }

    #endregion
    
    #region Private Methods

    /// <summary>
    /// Stops the updating icon routine of this instance.
    /// </summary>
    /// <param name="restart">If true the icon update routine will be restarted.</param>
    private void StopUpdateIconRoutine(bool restart = true)
    {
        if(_updateIconRoutine != null)
        {
            Scheduler.Instance.StopRoutine(_updateIconRoutine);
            _updateIconRoutine = null;
        }
        if(restart)
        {
            Scheduler.Instance.StartRoutine(_updateIconRoutine = UpdateIconLoop());
        }
    }
    
    /// <summary>
    /// A coroutine for updating the icon.
    /// </summary>
    /// <returns></returns>
    private IEnumerator UpdateIconLoop()
    {
        if(_island == null)
        {
            _island = IsometricIsland.Current(this);
        }
        while(true)
        {
            if(_pairedBuilding == null)
            {
                _pairedBuilding = GetComponentInParent<CIGCommercialBuilding>();
            }
            // The sprite is only picked while the icon is shown, and the return value reports
            // that.
            if(UpdateIconVisibility(!_hidden)) 
            {
                int progress   = _pairedBuilding.ProfitTimePercentage;
                // Each 25% of profit time moves up one sprite step: 25–49 gives 0, 50–74 gives 1,
                // 75–99 gives 2 and 100 gives 3. Below 25 the icon is hidden anyway.
                int spriteSize = Mathf.Max(0,(progress / 25)-1);
                
                if(_pairedBuilding.IsProfitPotentialMaxed)
                {
                    // A step beyond the array's end falls back to the last sprite, so each array
                    // needs at least one entry.
                    _sRenderer.sprite = spriteSize +1 <= _greenCashSprites.Length
                            ? _greenCashSprites[spriteSize] 
                            : _greenCashSprites[(_greenCashSprites.Length - 1)];
                }
                else
                {
                    _sRenderer.sprite =  spriteSize +1 <= _redCashSprites.Length
                            ? _redCashSprites[spriteSize]
                            : _redCashSprites[(_redCashSprites.Length - 1)];
                    
                }
            }
            yield return Timing.time + 1d;
        }
    }
    
    /// <summary>
    /// Handle hidden events.
    /// </summary>
    /// <param name="isHidden"></param>
    private void HandleHiddenEvent(bool isHidden)
    {
        // Stored before the call because UpdateIconVisibility reads _hidden, not only its
        // argument.
        _hidden = isHidden;
        UpdateIconVisibility(!isHidden);
    }

    
    /// <summary>
    /// Sets the visibility of the icon and colliders.
    /// </summary>
    /// <param name="isVisible">If <c>true</c> the icon is visible.</param>
    /// <returns>If <c>true</c> the icon was visible.</returns>
    private bool UpdateIconVisibility(bool isVisible)
    {
        bool visible = isVisible;
        // The argument never decides the result. A hidden tile always gives false, and otherwise
        // the icon shows only at 25% profit time or more.
        if(!_hidden)
        {
            if(_pairedBuilding != null)
            {
                if(_pairedBuilding.ProfitTimePercentage >= 25)
                    visible = true;
                else
                    visible = false;
            }
            else
            {
               // Returns without touching the renderer or collider, so they keep their previous
               // state.
               return false; // <--- No building to display profit status for
            }
            
        }
        else
            visible = false;
        _sRenderer.enabled = visible;
        _boxCollider.enabled = visible;
        return visible;
    }

    #endregion
}
