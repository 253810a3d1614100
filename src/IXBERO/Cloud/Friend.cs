/*
 * Holds one friend's account id, display name and per-game data, and converts to and from a
 * string-keyed dictionary for IStorable. FromStorage and ToStorage use the same three keys. Game
 * entries are stored as GameInfo objects rather than nested dictionaries, so a round trip hands
 * back the same instances.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using IXBERO.Storage;

namespace IXBERO.Cloud
{
    public class Friend : IFriend, IStorable
    {
        private IDictionary<string, GameInfo> _games;

        /*
        Interface IFriend Properties starting here.
        */
        public string AccountUuid { get; private set; }
        public string FriendName { get; private set; }
        public IList<string> GameUuids 
        {
            // Returns a fresh copy of the keys, so callers changing the list do not alter the
            // friend's games.
            get { return new List<string>(_games.Keys); }
        }

        public IGameInfo GameData(string gameUuid)
        {
            return _games[gameUuid];
        }

        public Friend(string accountUuid, string friendName, IDictionary<string, GameInfo> games) 
        {
            AccountUuid = accountUuid;
            FriendName = friendName;
            _games = games;
        }

        public Friend() {}

        public void FromStorage(IDictionary<string, object> dict)
        {
            AccountUuid = (string)dict["accountUuid"];
            FriendName = (string)dict["friendName"];
            Dictionary<string, object> games;
            if(dict.ContainsKey("gameData")) 
            {
                games = (Dictionary<string,object>)dict["gameData"];
            }
            else 
            {
                // A record without game data loads as a friend with no games rather than failing.
                games =  new Dictionary<string, object>();
            }

            _games = new Dictionary<string, GameInfo>();
            foreach (KeyValuePair<string, object> entry in games)
            {
                // Each stored value must already be a GameInfo; any other type makes the cast
                // throw.
                _games.Add(entry.Key, (GameInfo) entry.Value);
            }
        }

        public IDictionary<string, object> ToStorage()
        {
            Dictionary<string, object> games = new Dictionary<string, object>();
            foreach(KeyValuePair<string, GameInfo> entry in _games) 
            {
                games.Add(entry.Key, entry.Value);
            }

            Dictionary<string, object> friend = new Dictionary<string, object>();
            friend.Add("accountUuid", AccountUuid);
            friend.Add("friendName", FriendName);
            friend.Add("gameData", games);
            return friend;
        }

    }
}
