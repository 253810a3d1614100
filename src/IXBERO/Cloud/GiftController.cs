/*
 * Keeps track of gifts received and sent through the message service. Claimed gift ids and send
 * times live in an SSP storage entry that is loaded the first time it is used, and send times are
 * also copied into a player-independent dictionary that the caller passes in. Inbox rebuilds the
 * Gifts list from gift-type messages, and ClaimGifts marks ids as claimed before pushing the
 * storage to the server. SendGift refreshes that storage, checks the 24-hour limits, sends the
 * message and records the time. SSPInboxController chains a friends refresh with the gift inbox
 * and turns their errors into one inbox error.
 */
using IXBERO.Storage;
using IXBERO.Cloud.Extensions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace IXBERO.Cloud
{
	public class GiftController
	{
		/// <summary>
		/// Name of the SSP storage entry that holds both the claimed-gift list and the sent-gift
		/// map.
		/// </summary>
		const string GiftController_SSPStorageKey = "SSP_Gift_Storage";
		const string SSP_Gift_ClaimedGiftsKey = "Claimed_Gifts";
		const string Sent_Gifts_Key = "Sent_Gifts";
		public const string Gift_MessageType = "Gift";

		const int ExpireSentGiftsHours = 24;

		private SSPStorage _sspStorage;

		/// <summary>
		/// Default values, which SetGiftVariables replaces.
		/// </summary>
		private long _giftCurrencyAmount = 5;
		private long _giftSendLimit = 5;

		private List<IGift> _gifts = new List<IGift>();

		private ISSPStorageController _storageController;
		private IMessageController _messageController;
		private IPlayernameController _playernameController;
		private Dictionary<string, object> _playerIndependentStorage;
		public GiftController(ISSPStorageController storageController, IMessageController messageController, IPlayernameController playernameController, Dictionary<string, object> playerIndependentStorage)
		{
			_storageController = storageController;
			_messageController = messageController;
			_playernameController = playernameController;
			_playerIndependentStorage = playerIndependentStorage;
		}

		/// <summary>
		/// Loads the storage entry once and caches it in _sspStorage; CoClaimGifts and CoClaimGift
		/// later use _sspStorage directly.
		/// </summary>
		IDictionary<string, object> CurrentStorage
		{
			get
			{
				if (_sspStorage == null)
					_sspStorage = _storageController.Get(GiftController_SSPStorageKey);

				return _sspStorage.Contents;
			}
		}

		List<object> ClaimedGifts
		{
			get
			{
				// A missing or wrongly typed entry is replaced with an empty list.
				if (!CurrentStorage.ContainsKey(SSP_Gift_ClaimedGiftsKey) || !(CurrentStorage[SSP_Gift_ClaimedGiftsKey] is List<object>))
					CurrentStorage[SSP_Gift_ClaimedGiftsKey] = new List<object>();

				return (List<object>)CurrentStorage[SSP_Gift_ClaimedGiftsKey];
			}
			set
			{
				CurrentStorage[SSP_Gift_ClaimedGiftsKey] = value;
			}
		}




		const string PlayerIndependentSendGifts_Key = "PlayerIndependentSendGifts";
		/// <summary>
		/// Kept in the dictionary passed to the constructor rather than in the SSP entry; it uses
		/// the same type repair as SentGifts.
		/// </summary>
		Dictionary<string, object> PlayerIndependentSentGifts
		{
			get
			{
				if (!_playerIndependentStorage.ContainsKey(PlayerIndependentSendGifts_Key) || !(_playerIndependentStorage[PlayerIndependentSendGifts_Key] is Dictionary<string, object>))
					_playerIndependentStorage[PlayerIndependentSendGifts_Key] = new Dictionary<string, object>();

				return (Dictionary<string, object>)_playerIndependentStorage[PlayerIndependentSendGifts_Key];
			}
			set
			{
				_playerIndependentStorage[PlayerIndependentSendGifts_Key] = value;
			}
		}

		void AddSentGift(IFriend friend)
		{
			// The format must match the one RemoveOldSentGifts parses, or ParseExact will throw
			// there.
			var currentTime = DateTime.UtcNow.ToString("MM/dd/yyyy HH:mm:ss.fff", CultureInfo.InvariantCulture);

			// Both maps use the friend's account id as the key, so each friend has at most one
			// entry; Dictionary.Add throws on a key that is already present, and CanSendGift
			// rejects friends that are already listed.
			SentGifts.Add(friend.AccountUuid, currentTime);
			PlayerIndependentSentGifts.Add(friend.AccountUuid, currentTime);
		}

		Dictionary<string, object> SentGifts
		{
			get
			{
				if (!CurrentStorage.ContainsKey(Sent_Gifts_Key) || !(CurrentStorage[Sent_Gifts_Key] is Dictionary<string, object>))
					CurrentStorage[Sent_Gifts_Key] = new Dictionary<string, object>();

				return (Dictionary<string, object>)CurrentStorage[Sent_Gifts_Key];
			}
			set
			{
				CurrentStorage[Sent_Gifts_Key] = value;
			}
		}

		public long GiftCurrencyAmount
		{
			get { return _giftCurrencyAmount; }
		}

		public List<IGift> Gifts
		{
			get { return _gifts; }
		}

		public void SetGiftVariables(long currencyAmount, long sendLimit)
		{
			_giftCurrencyAmount = currencyAmount;
			_giftSendLimit = sendLimit;
		}

		public CloudRequest<IList<IGift>, GiftErrors?> Inbox()
		{
			return new CloudRequest<IList<IGift>, GiftErrors?>(CoInbox());
		}

		public CloudRequest<GiftErrors?> RefreshOutbox()
		{
			return new CloudRequest<GiftErrors?>(CoRefreshOutbox());
		}

		public CloudRequest<IList<IGift>, MessageErrors?> ClaimGifts(IList<IGift> allGifts)
		{
			var giftsToClaim = new List<IGift>();

			// Ids are added to ClaimedGifts here, before the server write, so a repeated id in
			// allGifts is claimed only once; CoClaimGifts undoes this if the write fails.
			foreach (var gift in allGifts)
			{
				if (!ClaimedGifts.Contains(gift.GiftId))
				{
					giftsToClaim.Add(gift);
					ClaimedGifts.Add(gift.GiftId);
				}
			}

			// giftsToClaim can only be non-empty after ClaimedGifts has been read, which also
			// guarantees that _sspStorage has been loaded for CoClaimGifts.
			if (giftsToClaim.Count > 0)
				return new CloudRequest<IList<IGift>, MessageErrors?>(CoClaimGifts(giftsToClaim));
			else
				return new CloudRequest<IList<IGift>, MessageErrors?>(DontCoClaimGifts());
		}
		public CloudRequest<GiftErrors?> SendGift(IGift gift, IFriend friend)
		{
			return new CloudRequest<GiftErrors?>(CoSendGift(gift, friend));
		}

		public bool CanSendGift(IFriend friend)
		{
			// Expired entries are pruned first, so only the last 24 hours count toward the limit.
			RemoveOldSentGifts();
			// The two maps are checked separately; with the default limit of 5, five sends still
			// on record in either map block any further send.
			if (SentGifts.Count >= _giftSendLimit || PlayerIndependentSentGifts.Count >= _giftSendLimit)
				return false;

			if (SentGifts.ContainsKey(friend.AccountUuid) || PlayerIndependentSentGifts.ContainsKey(friend.AccountUuid))
				return false;

			return true;
		}
		IEnumerator CoSendGift(IGift gift, IFriend friend)
		{
			// The local storage is pushed before the limit check.
			var refreshCall = RefreshOutbox();
			yield return refreshCall;
			if (refreshCall.Error != null)
			{
				yield return new YieldError<GiftErrors?>(refreshCall.Error);
			}


			if (!CanSendGift(friend))
				yield return new YieldError<GiftErrors?>(GiftErrors.MaxReached);

			var sendCall = _messageController.SendMessage(new Message(friend.AccountUuid, Gift_MessageType, gift.ToStorage()));
			yield return sendCall;
			if (sendCall.Error != null)
			{
				yield return new YieldError<GiftErrors?>(MapErrorType(sendCall.Error.Value));
			}

			AddSentGift(friend);

		}

		/// <summary>
		/// An entry sent at 10:00 UTC has a TotalHours of exactly 24 at 10:00 the next day and is
		/// removed then, because the test uses &gt;=.
		/// </summary>
		void RemoveOldSentGifts()
		{
			DateTime currentTime = DateTime.UtcNow;
			SentGifts.RemoveAll((kvp) =>
			{
				DateTime sentTime = DateTime.ParseExact((string)kvp.Value, "MM/dd/yyyy HH:mm:ss.fff", CultureInfo.InvariantCulture);
				return (currentTime - sentTime).TotalHours >= ExpireSentGiftsHours;
			});
			PlayerIndependentSentGifts.RemoveAll((kvp) =>
			{
				DateTime sentTime = DateTime.ParseExact((string)kvp.Value, "MM/dd/yyyy HH:mm:ss.fff", CultureInfo.InvariantCulture);
				return (currentTime - sentTime).TotalHours >= ExpireSentGiftsHours;
			});
		}

		IEnumerator CoInbox()
		{
			var inboxCall = _messageController.Inbox(Gift_MessageType);
			yield return inboxCall;
			if (inboxCall.Error != null)
			{
				yield return new YieldError<GiftErrors?>(MapErrorType(inboxCall.Error.Value));
			}

			// Gifts is the same list object that an earlier Inbox result returned, so clearing and
			// refilling it also changes what callers already hold.
			Gifts.Clear();
			foreach (var message in inboxCall.Result)
			{
				// The gift starts with empty fields and is filled in from the message data.
				var gift = new Gift(string.Empty, string.Empty, string.Empty, -1);
				gift.FromStorage(message.Data);

				if (ClaimedGifts.Contains(gift.GiftId))
					continue;

				// Skips gift messages that this install sent.
				if (message.FromInstallUuid == _playernameController.InstallUuid)
					continue;

				Gifts.Add(gift);
			}

			yield return new YieldResult<IList<IGift>>(Gifts);
		}
		IEnumerator CoRefreshOutbox()
		{
			// The whole gift storage entry is pushed to the server.
			var storageCall = _storageController.Get(GiftController_SSPStorageKey).TrySendToServer();
			yield return storageCall;
			if (storageCall.Error != null)
			{
				yield return new YieldError<GiftErrors?>(MapErrorType(storageCall.Error.Value));
			}
		}

		/// <summary>
		/// Used when every gift was already claimed; it returns an empty list without any server
		/// call.
		/// </summary>
		IEnumerator DontCoClaimGifts()
		{
			yield return new YieldResult<IList<IGift>>(new List<IGift>());
		}

		IEnumerator CoClaimGifts(List<IGift> newlyClaimedGifts)
		{
			var sendCall = _sspStorage.TrySendToServer();
			yield return sendCall;
			if (sendCall.Error != null)
			{
				// Takes back only this batch's ids, so those gifts can be claimed again; ids that
				// were claimed earlier stay.
				ClaimedGifts.RemoveAll((element) => { return newlyClaimedGifts.Find((giftEl) => { return giftEl.GiftId == (string)element; }) != null; });
				yield return new YieldError<MessageErrors?>(MessageErrors.GeneralError);
			}

			yield return new YieldResult<IList<IGift>>(newlyClaimedGifts);
		}

		IEnumerator CoClaimGift(IGift gift)
		{
			if (ClaimedGifts.Contains(gift.GiftId))
			{
				yield return new YieldError<GiftErrors?>(GiftErrors.AlreadyClaimed);
				yield break;
			}

			ClaimedGifts.Add(gift.GiftId);

			var sendCall = _sspStorage.TrySendToServer();
			yield return sendCall;
			if (sendCall.Error != null)
			{
				ClaimedGifts.Remove(gift.GiftId);
				yield return new YieldError<GiftErrors?>(GiftErrors.GeneralError);
			}
		}

		/// <summary>
		/// Any MessageErrors value that is not listed maps to GeneralError.
		/// </summary>
		GiftErrors MapErrorType(MessageErrors input)
		{
			switch (input)
			{
				case MessageErrors.ConcurrencyError:
					return GiftErrors.ConcurrencyError;

				case MessageErrors.GeneralError:
					return GiftErrors.GeneralError;

				case MessageErrors.NoInternet:
					return GiftErrors.NoInternet;

				case MessageErrors.PlayernamesNotLoggedIn:
					return GiftErrors.PlayernamesNotLoggedIn;

				default:
					return GiftErrors.GeneralError;
			}
		}
	}

	/// <summary>
	/// Holds the gift list that SSPInboxController returns.
	/// </summary>
	public class Inbox
	{
		public Inbox(IList<IGift> newGifts)
		{
			gifts = newGifts;
		}

		public IList<IGift> gifts { get; private set; }
	}
	public class SSPInboxController
	{
		private IFriendsController _friendsController;
		private GiftController _giftController;
		public SSPInboxController(IFriendsController friendsController, GiftController giftController)
		{
			_friendsController = friendsController;
			_giftController = giftController;
		}


		public CloudRequest<Inbox, InboxErrors?> RefreshLists()
		{
			return new CloudRequest<Inbox, InboxErrors?>((CoRefreshLists()));
		}
		IEnumerator CoRefreshLists()
		{
			// The gift inbox is still fetched even when the friends refresh fails; each failure is
			// logged.
			var refreshTask = _friendsController.RefreshLists();
			yield return refreshTask;
			if(refreshTask.Error != null)
			{
				UnityEngine.Debug.LogError("Error refreshing friends list: " + refreshTask.Error);
			}

			var giftInboxTask = _giftController.Inbox();
			yield return giftInboxTask;
			if(giftInboxTask.Error != null)
			{
				UnityEngine.Debug.LogError("Error retrieving gifts inbox: " + giftInboxTask.Error);
			}

			if (refreshTask.Error != null || giftInboxTask.Error != null)
			{
				// The checks run in this order: NoInternet from either call, then
				// PlayernamesNotLoggedIn from the gift inbox, then GeneralError for any other
				// failure.
				if (refreshTask.Error == FriendErrors.NoInternet || giftInboxTask.Error == GiftErrors.NoInternet)
				{
					yield return new YieldError<InboxErrors?>(InboxErrors.NoInternet);
				}
				if (giftInboxTask.Error == GiftErrors.PlayernamesNotLoggedIn)
				{
					yield return new YieldError<InboxErrors?>(InboxErrors.PlayernamesNotLoggedIn);
				}
				yield return new YieldError<InboxErrors?>(InboxErrors.GeneralError);
			}

			yield return new YieldResult<Inbox>(new Inbox(giftInboxTask.Result));
		}
	}
}
