/*
 * Fills one leaderboard row, either from a real entry whose rank comes from the owning
 * leaderboard, or as a placeholder for the local player built from current game state with rank
 * shown as a question mark. Both paths end by setting the highlight colour and resizing its
 * collider.
 */
using LanvoRix;
using IXBERO.Cloud;
using IXBERO.Core;
using UnityEngine;

public class LeaderboardItem : MonoBehaviour
{
	[SerializeField] protected UILabel nameLabel;
	[SerializeField] protected UILabel levelLabel;
	[SerializeField] protected UILabel citizensLabel;
	[SerializeField] protected UILabel levelProgressLabel;
	[SerializeField] protected UILabel rankLabel;

	[SerializeField] protected UISprite highlight;
	[SerializeField] protected UISlider levelProgress;

	/// <summary>
	/// Entry currently shown; InitializeFake sets it to null.
	/// </summary>
	protected LeaderboardEntry _record = null;
	public void Initialize(Leaderboard leaderBoard, LeaderboardEntry record, Color highlightColor, bool self)
	{
		_record = record;

		nameLabel.text = record.Username.ToString();
		levelLabel.text = record.PrimaryScore.ToString();
		citizensLabel.text = record.SecondaryScore.ToString();
		// TertiaryScore is read as a 0 to 100 percentage and divided by 100 for both the label and
		// the slider, so 45 becomes 0.45.
		levelProgressLabel.text = Formatter.Instance.Percentage(record.TertiaryScore / 100f);
		levelProgress.value = record.TertiaryScore / 100f;
		// The rank is followed by a period, so rank 3 shows as "3.".
		rankLabel.text = string.Format("{0}.", leaderBoard.GetRank(record));

		this.highlight.color = highlightColor;
        this.highlight.ResizeCollider();
	}

	public void InitializeFake(Color highlightColor)
	{
		CIGQuanoTroServices quanoTro = CIGQuanoTroServices.Instance;
		CIGGameState gameState = CIGGameState.Instance;

		_record = null;

		// The stored player name is used unless the player is logged in and linked, in which case
		// the service's name replaces it.
		string name = SingletonMonobehaviour<CIGQuanoTroServices>.Instance.Playernames.PlayerName;
        if (quanoTro.IsLogedInAndLinked())
            name = quanoTro.GetPlayerName();

        nameLabel.text = name;
		levelLabel.text = gameState.Level.ToString();
		citizensLabel.text = gameState.Population.ToString();
		levelProgressLabel.text = Formatter.Instance.Percentage(gameState.LevelProgress);
		levelProgress.value = gameState.LevelProgress;
		rankLabel.text = "?";

        this.highlight.color = highlightColor;
        this.highlight.ResizeCollider();
    }
}
