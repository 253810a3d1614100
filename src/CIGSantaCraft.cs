using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using LanvoRix;
using IXBERO.Core;


/// <summary>
/// Flies diagonally across the island sky once per appearance and gives one Christmas gift per pass
/// when tapped.
/// </summary>
class CIGSantaCraft : MonoBehaviour
{
    public int Speed = 5;                                // How fast the santa craft flies
    public float santaCraftAppearanceInterval = 35f;     // How often does the santa craft appear
    private bool _isGiftCollected = false;              // If player has clicked the gift by the santa in this cycle

    private bool _isMirrored;                           // When moving right flipped the sprite accordingly
    private Camera _camera;

    private Transform _cachedTransform;

    private SpriteRenderer _spriteRenderer;
    private IsometricIsland _island;
    private AchievementDefinition _christmasAchievement;

    private bool _isAlive;

    private AchievementDefinition _ChristmasAchievement
    {
        get
        {
            if (_christmasAchievement == null)
            {
                // Looked up on first access and then cached for later reads.
                _christmasAchievement = IsometricIsland.Current(this).GetComponent<CIGAchievementManager>().ChristmasGifts;
            }
            return _christmasAchievement;
        }
    }

    public bool IsAlive
    {
        get
        {
            return _isAlive;
        }
    }

    // Start repositioning the santa cycle
    public void Spawn(IsometricIsland island)
    {
        _island = island;
        _camera = island.islandCamera;
        _isAlive = false;
        _cachedTransform.parent = _island.gameObject.transform;

        StartCoroutine(SpawnRoutine());
    }

    protected void Awake()
    {
        _cachedTransform = transform;

        _spriteRenderer = GetComponent<SpriteRenderer>();
        _spriteRenderer.enabled = false;

        Clickable clickable = GetComponent<Clickable>();
        if (clickable != null)
        {
            clickable.OnClickEvent += ClickHandler;
        }
    }

    // If player has clicked last gift and not collected ChristmasGifts then collect
    private void ClickHandler(GameObject o)
    {
        // At most one gift per pass, because the flag is reset only in RepositionRandomly.
        if (!_isGiftCollected && _ChristmasAchievement.IsActive && !_ChristmasAchievement.Completed)
        {
            IconManager.Instance.Show(CIGEnums.PlingType.Gift, "1", transform.position);
            _ChristmasAchievement.Add(1);
            _isGiftCollected = true;
        }
    }

    protected virtual void Update()
    {
        if (!_isAlive)
        {
            return;
        }

        // Position is reduced by x, so an unmirrored craft moves toward smaller x and a mirrored
        // one toward larger x. y always falls at half the horizontal rate: at Speed 5 and 0.02 s
        // per frame, x changes by 0.1 and y by 0.05.
        float x = Time.deltaTime * Speed * (_isMirrored ? -1 : 1);
        float y = Time.deltaTime * Speed / 2;

        float xpos = (_cachedTransform.position.x - x);
        float ypos = (_cachedTransform.position.y - y);

        Vector2 cachedPosition = new Vector2(xpos, ypos);
        // After this move the craft stays alive until it drops 300 units below the island bounds
        // or goes 450 units past the side it is heading toward.
        _cachedTransform.position = cachedPosition;

        // Craft is dead once out of bounds
        _isAlive = _cachedTransform.position.y > _island.islandWorldBounds.min.y - 300
                    && ((_isMirrored && (_cachedTransform.position.x < _island.islandWorldBounds.max.x + 450)) // travel is left to right, so check right
                    || (!_isMirrored && _cachedTransform.position.x > _island.islandWorldBounds.min.x - 450)); // travel is right to left, so check left
    }

    // Starts santa cycle and continously repositions after interval if the santa is off screen
    private IEnumerator SpawnRoutine()
    {
        // Runs on every interval, but a craft still in flight is left alone, so a new pass can
        // start up to one interval after the last one ends.
        while (true)
        {
            if (!_isAlive)
            {
                RepositionRandomly();
            }
            yield return new WaitForSeconds(santaCraftAppearanceInterval);
        }
    }

    // Repositions santa craft and chooses a direction randomly
    private void RepositionRandomly()
    {
        // Reset per pass so each appearance can give a gift again.
        _isGiftCollected = false;
        _spriteRenderer.enabled = true;
        _isAlive = true;

        // Decides whether to go left to right(true) or right to left(false)
        _isMirrored = UnityEngine.Random.value > 0.5;
        // Viewport x lies in [-0.8, 0.5] when mirrored and [0.5, 1.8] otherwise, so the craft
        // starts on the side opposite its heading, often off-screen. Viewport y 1 is the top edge,
        // and the craft is placed 150 units above it.
        Vector3 offset = _camera.ViewportToWorldPoint(new Vector2((UnityEngine.Random.value * 1.3f) + (_isMirrored ? -0.8f : 0.5f), 1));
        _cachedTransform.position = new Vector2(offset.x, offset.y + 150);
        // A negative x scale flips the sprite for travel toward larger x.
        _cachedTransform.localScale = new Vector2(_isMirrored ? -1 : 1, 1);
    }
}
