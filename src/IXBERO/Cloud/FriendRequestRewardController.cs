/*
 * Grants friend-invite rewards. ClaimFriendRewards picks invites not yet rewarded and records
 * their account ids at once in two lists, one in a server-synced storage record and one in a
 * caller-supplied player-independent dictionary. It then returns a cloud request wrapping a
 * coroutine that pushes the storage record to the server. If that push fails, the coroutine takes
 * the same ids back out of both lists so they can be claimed again later. Both lists count toward
 * a cap of 50 rewards.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace IXBERO.Cloud
{

    public class FriendRequestRewardController
    {
        public FriendRequestRewardController(ISSPStorageController storageController, IFriendsController friendsController, Dictionary<string, object> playerIndependentStorage)
        {
            _storageController = storageController;
            _friendsController = friendsController;
            _playerIndependentStorage = playerIndependentStorage;
        }

        public CloudRequest<IList<IFriend>, MessageErrors?> ClaimFriendRewards(IList<IFriend> allFriendInvites)
        {
            List<IFriend> newlyClaimedFriends = new List<IFriend>();
            foreach(IFriend invite in allFriendInvites)
            {
                // The cap is checked before each invite, so with 49 ids already claimed and three
                // eligible invites, only the first is taken and the loop then stops.
                if(ClaimedGifts.Count >= TotalFriendInviteGifts || PlayerIndependentClaimedList.Count >= TotalFriendInviteGifts) 
                {
                    break;
                }
                // Duplicates are checked only against the server-synced list, not the
                // player-independent one.
                if(!ClaimedGifts.Contains(invite.AccountUuid) && !SentFromSelf(invite.FriendName)) {
                    newlyClaimedFriends.Add(invite);
                    AddClaimedGift(invite.AccountUuid);
                }
            }
            // The ids are recorded before the coroutine runs; as an iterator it does nothing until
            // the returned request drives it.
            return new CloudRequest<IList<IFriend>, MessageErrors?>(
                CoClaimFriendRewards(newlyClaimedFriends));
        }
            
        private IDictionary<string, object> CurrentStorage 
        {
            get 
            {
                // The storage record is fetched on first use and cached for later calls.
                if(_sspStorage == null) {
                    _sspStorage = _storageController.Get(FriendRequestRewardController_SSPStorageKey);
                }
                return _sspStorage.Contents;
            }
        }

        private List<object> ClaimedGifts
        {
            get 
            {
                // A missing or wrongly typed entry is replaced with an empty list written back
                // into the record, so later adds land in the stored contents.
                if(!CurrentStorage.ContainsKey(SSP_ClaimedFriendRewardsKey) ||
                    !(CurrentStorage[SSP_ClaimedFriendRewardsKey] is List<object>)) {
                    CurrentStorage[SSP_ClaimedFriendRewardsKey] = new List<object>();
                }
                return (List<object>)CurrentStorage[SSP_ClaimedFriendRewardsKey];
            }
        }

        private List<object> PlayerIndependentClaimedList
        {
            get 
            {
                if(!_playerIndependentStorage.ContainsKey(PlayerIndependentClaimedList_Key) ||
                    !(_playerIndependentStorage[PlayerIndependentClaimedList_Key] is List<object>)) {
                    _playerIndependentStorage[PlayerIndependentClaimedList_Key] = new List<object>();
                }
                return (List<object>)_playerIndependentStorage[PlayerIndependentClaimedList_Key];
            }
            set
            {
                _playerIndependentStorage[PlayerIndependentClaimedList_Key] = value;
            }
        }

        /// <summary>
        /// Writes the id to both lists so each one counts it toward the cap.
        /// </summary>
        private void AddClaimedGift(string accountUUid) 
        {
            ClaimedGifts.Add(accountUUid);
            PlayerIndependentClaimedList.Add(accountUUid);
        }

        private bool SentFromSelf(string inviteFriendName) 
        {
            // True when the name appears in the friends controller's Invited collection, which is
            // copied into a list for the lookup.
            return new List<string>(_friendsController.Invited).Contains(inviteFriendName);
        }

        private IEnumerator CoClaimFriendRewards(List<IFriend> newlyClaimedFriends)
        {
            // The request ends at the first result or error yielded, so an empty claim saves nothing.
            if(newlyClaimedFriends.Count == 0) 
            {
                yield return new YieldResult<IList<IFriend>>(new List<IFriend>());
            }
            if(_sspStorage == null) {
                _sspStorage = _storageController.Get(FriendRequestRewardController_SSPStorageKey);
            }
            CloudRequest<MessageErrors?> sendCall = _sspStorage.TrySendToServer();
            yield return sendCall;
            if(sendCall.Error != null) {
                //Don't want the user to lose the reward, just try again next time.
                ClaimedGifts.RemoveAll(
                    delegate(object element) 
                    {
                        return newlyClaimedFriends.Find(
                            delegate(IFriend friendEl) 
                            {
                                return friendEl.AccountUuid == (string)element;
                            }) != null;
                    });
                PlayerIndependentClaimedList.RemoveAll(
                    delegate(object element) 
                    {
                        return newlyClaimedFriends.Find(
                            delegate(IFriend friendEl) 
                            {
                                return friendEl.AccountUuid == (string)element;
                            }) != null;
                    });
                yield return new YieldError<MessageErrors?>(MessageErrors.GeneralError);
            }
            yield return new YieldResult<IList<IFriend>>(newlyClaimedFriends);
        }

        private ISSPStorageController _storageController;
        private IFriendsController _friendsController;
        private SSPStorage _sspStorage;
        private Dictionary<string, object> _playerIndependentStorage;

        /// <summary>
        /// Shared cap for both claimed lists; ClaimFriendRewards stops adding once either list
        /// holds this many ids.
        /// </summary>
        public const int TotalFriendInviteGifts = 50;
        public const int DiamondsPerFriendRequest = 5;
        private const string FriendRequestRewardController_SSPStorageKey = "FriendRequestReward_Storage";
        private const string SSP_ClaimedFriendRewardsKey = "Claimed_Friend_Rewards";
        private const string ClaimedFriendRewards_MessageType = "FriendRewardCount";
        private const string PlayerIndependentClaimedList_Key = "PlayerIndependentClaimedList";
    }
}
