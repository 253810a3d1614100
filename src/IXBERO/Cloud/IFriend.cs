using System.Collections.Generic;

namespace IXBERO.Cloud
{
    /// <summary>
    /// A friend's account, name and the games they play.
    /// </summary>
    public interface IFriend
    {
        string AccountUuid { get; }
        string FriendName { get; }
        IList<string> GameUuids { get; }

        IGameInfo GameData(string gameUuid);
    }
}
