/*
 * Turns a purchase into a reward the player collects from a chest. Buy adds the amount to the game
 * state's pending chest gold, hides the sign and builds a collect action with CollectAction. If
 * the chest has a BoxCollider2D, the chest becomes clickable and collect runs on a click or when a
 * 15-second clock timer fires. Otherwise collect runs at once. Collect moves the amount from
 * pending chest gold into earned currency, shows an icon above the chest, then fades or destroys
 * the chest.
 */
using UnityEngine;
using IXBERO.Core;
using LanvoRix;

public class CIGBuySign : MonoBehaviour
{
    public GameObject chestGO;
    public SpriteRenderer sign;
    public SpriteRenderer chest;
    public SpriteTweenAlpha tween;
    public GridTile tile;

    public static System.Action CollectAction(CIGEnums.PlingType type, string currencyType, decimal value, GameObject chestGO, SpriteTweenAlpha tween)
    {
        return () =>
        {
            // A zero or negative value, or a missing game state, skips the reward and runs only
            // the fade or destroy step.
            if (value > 0m && SingletonMonobehaviour<CIGGameState>.IsAvailable)
            {
                SingletonMonobehaviour<CIGGameState>.Instance.UnprocessedChestGold = SingletonMonobehaviour<CIGGameState>.Instance.UnprocessedChestGold - value;
                SingletonMonobehaviour<CIGGameState>.Instance.EarnCurrencies(new Currencies(currencyType, value));

                // show traveling gold
                if (chestGO != null)
                {
                    var renderer = chestGO.GetComponent<Renderer>();
                    var pos = renderer.bounds.center;
                    // Puts the icon at the horizontal center and top edge of the chest's bounds.
                    pos.y = renderer.bounds.max.y;
                    SingletonMonobehaviour<IconManager>.Instance.Show(type, Formatter.Instance.GameCurrency(value), pos);
                }
            }
            // The tween takes precedence, so the chest is destroyed only when no tween was given.
            if (tween != null)
            {
                tween.PlayForward();
            }
            else if (chestGO != null)
            {
                GameObject.Destroy(chestGO);
            }
        };
            
    
    }

    public void Buy(CIGEnums.PlingType type, string currencyType, decimal value)
    {
        // This stays pending until the collect action subtracts the same value.
        SingletonMonobehaviour<CIGGameState>.Instance.UnprocessedChestGold = SingletonMonobehaviour<CIGGameState>.Instance.UnprocessedChestGold + value;

        if (sign != null)
        {
            sign.enabled = false;
        }

        var collect = CIGBuySign.CollectAction(type, currencyType, value, chestGO, tween);

        BoxCollider2D collider = null;
        if (chestGO != null)
        {
            collider = chestGO.GetComponent<BoxCollider2D>();
        }

        // enable inputs for done timer
        if (collider != null)
        {
            chestGO.transform.parent = transform.parent;
            collider.enabled = true;
            // Declared before it is assigned so that the callback can cancel its own timer.
            Timer timer = null;
            timer = SingletonMonobehaviour<TimerManager>.Instance.CreateClockTimer(System.DateTimeKind.Utc, System.TimeSpan.FromSeconds(15), () =>
            {
                if (collider != null)
                {
                    collider.enabled = false;
                }

                if (timer != null)
                {
                    timer.Cancel();
                }
                collect();
            });
            // A click disables the collider and cancels the pending timer before collecting,
            // mirroring the timer path.
            Clickable.Instance(chestGO).OnClickEvent += delegate (GameObject target) {
                if (collider != null)
                {
                    collider.enabled = false;
                }

                if (timer != null)
                {
                    timer.Cancel();
                }
                collect();

            };
        }
        else
        {
            // Without a collider the chest can't be clicked, so the reward is collected
            // immediately.
            collect();
        }
    }
}
