using System.Collections.Generic;

namespace IXBERO.Cloud
{
    /// <summary>
    /// The player's friends lists on the server; Invited holds the names this player invited.
    /// </summary>
    public interface IFriendsController
    {
        IEnumerable<string> Invited { get; }

        CloudRequest<FriendErrors?> RefreshLists();
    }
}
