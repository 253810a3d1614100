/*
 * Shows a leaderboard in a recycled list: the top board's entries come first, then one hidden
 * separator slot, then either the personal board's entries or a single placeholder row for the
 * local player. SetLeaderboard stores both boards, checks whether the local install id appears in
 * the top board, chooses the footer message, and gives ItemCount and SetEntry to the recycler view
 * as its row count and row callback. The global and country buttons ask the state to switch boards
 * and disable the button for the board in view.
 */
using IXBERO.Core;
using IXBERO.Cloud;
using LanvoRix;
using LanvoRix.Tracking;
using UnityEngine;

public class LeaderboardsPopupView : PopupBaseView
{
	public UnityRecyclerView recyclerView;
	public UIWidget panelBackground;
	public UIButton globalButton;
	public UIButton localButton;

	[SerializeField] private UILabel footerTextLabel;
	[SerializeField] private UIButton footerTextButton;

	/// <summary>
	/// Highlight used for the local player's rows and for the placeholder row.
	/// </summary>
	[SerializeField] private Color selfColor = new Color(0.8f, 0.75f, 1f, 0.4f);

	/// <summary>
	/// True while the country board is shown; starts false for global.
	/// </summary>
	private bool _currentIsCountry = false;

	/// <summary>
	/// Install id from the player names service, compared with each entry's Sagid to find the local
	/// player's rows.
	/// </summary>
	private string _sagid = string.Empty;

	private bool _isInTop = false;
	/// <summary>
	/// Example with 10 top rows: no personal rows gives 10 if the player is in the top board, else
	/// 12 (separator plus placeholder); 5 personal rows give 10 + 1 + 5 = 16. Both boards must be
	/// set before this is read.
	/// </summary>
	private int ItemCount { get { return (_currentLocal.Records.Count == 0) ? _currentTop.Records.Count + (_isInTop ? 0 : 2) : _currentTop.Records.Count + 1 + _currentLocal.Records.Count; } }

	private Leaderboard _currentTop = null;
	private Leaderboard _currentLocal = null;
	
	public void OnGlobalClicked()
	{
		// A click on the board already shown does nothing.
		if (_currentIsCountry)
		{
			(this.State as LeaderboardsPopupState).SwitchToGlobal();
			_currentIsCountry = false;
			SetButtonStates();
		}
	}

	public void OnLocalClicked()
	{
		if (!_currentIsCountry)
		{
			(this.State as LeaderboardsPopupState).SwitchToCountry();
			_currentIsCountry = true;
			SetButtonStates();
		}
	}

    public void OnLoginClicked()
    {
        (this.State as LeaderboardsPopupState).OpenLoginPopup();
    }

	public void SetLeaderboard(Leaderboard top, Leaderboard personal)
	{
		this.SetButtonStates();
		_sagid = SingletonMonobehaviour<CIGQuanoTroServices>.Instance.Playernames.InstallUuid;

		_currentTop = top;
		_currentLocal = personal;

		_isInTop = false;
		foreach (LeaderboardEntry entry in _currentTop.Records)
		{
			if (entry.Sagid == this._sagid)
			{
				_isInTop = true;
				break;
			}
		}

        // A logged-in player with a row gets no footer; a logged-in player without one sees a
        // not-yet-processed note with the button disabled; a player not logged in sees a note with
        // the button enabled.
        if (SingletonMonobehaviour<CIGQuanoTroServices>.Instance.IsLogedInAndLinked())
        {
            if (_isInTop || _currentLocal.Records.Count > 0)
            {
                footerTextLabel.gameObject.SetActive(false);
            }
            else
            {
                footerTextLabel.gameObject.SetActive(true);
                footerTextButton.isEnabled = false;
                footerTextLabel.text = Localization.Get("rank_not_processed");
            }
        }
        else
        {
            footerTextLabel.gameObject.SetActive(true);
            footerTextButton.isEnabled = true;
            footerTextLabel.text = Localization.Get("quanotro.leaderboard.note");
        }

        recyclerView.Initialize(this.ItemCount, this.SetEntry);
	}

    public void SetEntry(GameObject go, int index)
    {
		if(_currentTop == null || _currentLocal == null)
		{
			Debug.LogError("LeaderboardView doesn't have _currentTop or _currentLocal");
			return;
		}

        // The index must lie in 0 to ItemCount - 1.
        if (index < 0 || index > this.ItemCount - 1)
        {
            Debug.LogError("Invalid index for leaderboard view: " + index);
            return;
        }
		// Rows 0 to localStart - 1 are top entries, localStart is the hidden separator, and
		// personal entry n sits at row localStart + 1 + n; with 10 top rows, row 12 shows personal
		// entry 1.
		int localStart = _currentTop.Records.Count;
		int localPlayerFakeEntry = localStart + 1;

		// Alternating tint: even rows use alpha 0.20, odd rows 0.05.
		Color rowColor = new Color(1f, 1f, 1f, (index % 2 == 0 ? 0.20f : 0.05f));

		// Recycled objects are reactivated first because the separator slot deactivates its
		// object.
		go.SetActive(true);
		if (index < localStart)
		{
			LeaderboardEntry entry = _currentTop.Records[index];
			LeaderboardItem item = go.GetComponent<LeaderboardItem>();
			
			bool selfHighlight = entry.Sagid == this._sagid;
			item.Initialize(_currentTop, entry, selfHighlight ? selfColor : rowColor, selfHighlight);		
		}
		else if (index == localStart)
		{
			go.SetActive(false);
		}
		else
		{
			LeaderboardItem item = go.GetComponent<LeaderboardItem>();
			if (_currentLocal.Records.Count > 0)
			{
				LeaderboardEntry entry = _currentLocal.Records[index - localPlayerFakeEntry];
				bool selfHighlight = entry.Sagid == this._sagid;
				item.Initialize(_currentLocal, entry, selfHighlight ? selfColor : rowColor, selfHighlight);
			}
			else
			{
				// With no personal rows, the slot after the separator shows the local player from
				// game state.
				item.InitializeFake(selfColor);			
			}
		}
    }

	protected void SetButtonStates()
	{
		// The button for the board in view is disabled, so only the other one can be pressed.
		this.globalButton.isEnabled = this._currentIsCountry;
		this.localButton.isEnabled = !this._currentIsCountry;
	}
}
