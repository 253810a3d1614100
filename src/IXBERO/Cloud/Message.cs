using System.Collections.Generic;

namespace IXBERO.Cloud
{
    /// <summary>
    /// A message of some type with its data, sent to a player; FromInstallUuid is the sender's
    /// install, and Id and Version the server's, filled in for messages read from the server.
    /// </summary>
    public class Message
    {
        public Message(string recipientUuid, string messageType, IDictionary<string, object> data)
        {
            RecipientUuid = recipientUuid;
            MessageType = messageType;
            Data = data;
        }

        public string RecipientUuid { get; private set; }
        public string MessageType { get; private set; }
        public IDictionary<string, object> Data { get; private set; }
        public string FromInstallUuid { get; set; }
        public string Id { get; set; }
        public int Version { get; set; }
    }
}
