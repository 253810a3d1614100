/*
 * Holds a window of leaderboard entries ranked from a first rank, capped at a size, and stored as
 * a dictionary with the entries, first rank and size. Every change goes through sortLeaderboard,
 * which sorts when a comparison is given and then renumbers ranks one by one from the first rank.
 * UpdateRecord adds or updates an entry and trims the board, and ShrinkBoardAround cuts the list
 * to the entries around one id and moves the first rank forward to match.
 */
using IXBERO.Storage;
using System;
using System.Collections.Generic;

namespace IXBERO.Cloud
{
	public class Leaderboard : IStorable
	{
		/// <summary>
		/// A named subclass, so FromStorage can cast the stored value to it.
		/// </summary>
		private class Entries : StorableList<LeaderboardEntry>{}

		private Entries _records = new Entries();
		
		private int _firstRank = 1;
		private int _size = 20;

		const string RecordsKey = "entries";
		const string FirstRankKey = "firstRank";
		const string SizeKey = "size";

		public Leaderboard(){}

		public Leaderboard(int size, int startsAt)
		{
			_size = size;
			_firstRank = startsAt;
			_records = new Entries();
		}

		public Leaderboard(int size, int startsAt, List<LeaderboardEntry> records)
		{
			_size = size;
			_firstRank = startsAt;
			_records = new Entries();
			_records.AddRange(records);
			// With no comparison, the order given is kept and only the ranks are assigned.
			sortLeaderboard(null);
		}


		public List<LeaderboardEntry> Records
		{
			get { return _records; }
		}

		public int Count
		{
			get { return _records.Count; }
		}

		public int FirstRank
		{
			get { return _firstRank; }
		}

		public Leaderboard ReOrder(Comparison<LeaderboardEntry> sort)
		{
			sortLeaderboard(sort);
			return this;
		}

		public int GetRank(LeaderboardEntry entry)
		{
			// Returns FirstRank - 1 when the id is missing, because FindIndex gives -1; with
			// FirstRank 1 that is 0.
			return _records.FindIndex(u => u.Sagid.Equals(entry.Sagid)) + FirstRank;
		}

		public void UpdateRecord(string sagid, string username, int primaryScore, int secondaryScore, int tertiaryScore, int quaternaryScore, Comparison<LeaderboardEntry> sort)
		{
			LeaderboardEntry newRecord;

			if (_records.Exists(u => u.Sagid.Equals(sagid)))
			{
				newRecord = _records.Find(u => u.Sagid.Equals(sagid));
				newRecord.Username = username;
				newRecord.PrimaryScore = primaryScore;
				newRecord.SecondaryScore = secondaryScore;
				newRecord.TertiaryScore = tertiaryScore;
				newRecord.QuaternaryScore = quaternaryScore;
			}
			else
			{
				newRecord = new LeaderboardEntry(sagid, username, primaryScore, secondaryScore, tertiaryScore, quaternaryScore, 0, false);
				_records.Add(newRecord);
			}

			sortLeaderboard(sort);

			// Removes only the last entry after sorting; one call adds at most one entry, so the
			// count stays within the size if it was within it before.
			if (_size < _records.Count)
			{
				_records.RemoveAt(_records.Count - 1);
			}
		}

		public void ShrinkBoardAround(string sagid, int paddingSize, Comparison<LeaderboardEntry> sort)
		{
			sortLeaderboard(sort);

			int index = _records.FindIndex(u => u.Sagid.Equals(sagid));
			if (index != -1)
			{
				// For index 10, padding 3 and 12 records, minIndex is 7 and maxIndex is min(12,
				// 14) = 12, so entries 7 to 11 are kept and the first rank goes from 1 to 8, which
				// matches the rank entry 7 already has.
				int minIndex = Math.Min(_records.Count, Math.Max(0, index - paddingSize));
				int maxIndex = Math.Min(_records.Count, index + paddingSize + 1);
				var tempRecords = _records.GetRange(minIndex, maxIndex - minIndex);

				_records = new Entries();
				
				_records.AddRange(tempRecords);
				
				_firstRank = _firstRank + minIndex;
			}
		}

		private void sortLeaderboard(Comparison<LeaderboardEntry> sort)
		{
			if (sort != null)
				_records.Sort(sort);

			int currRank = _firstRank;
			foreach (LeaderboardEntry entry in _records)
				entry.SetRank(currRank++);
		}

		/// <summary>
		/// Keys that are missing keep the current first rank and size; ranks on the loaded entries
		/// are not renumbered.
		/// </summary>
		void IStorable.FromStorage(IDictionary<string, object> dict)
		{
			if (dict.ContainsKey(RecordsKey))
				_records = (Entries)dict[RecordsKey];
			else
				_records = new Entries();

			if (dict.ContainsKey(FirstRankKey))
				_firstRank = (int)dict[FirstRankKey];

			if (dict.ContainsKey(SizeKey))
				_size = (int)dict[SizeKey];
		}

		IDictionary<string, object> IStorable.ToStorage()
		{
			return new Dictionary<string, object>()
			{
				{ RecordsKey, _records},
				{ FirstRankKey, _firstRank},
				{ SizeKey, _size }
			};
		}
	}
}
