using System.Collections.Generic;

namespace IXBERO.Cloud
{
    /// <summary>
    /// A message box per player on the server, also used as key/value storage: UpdateMessage fails
    /// with ConcurrencyError when the server copy changed since it was read.
    /// </summary>
    public interface IMessageController
    {
        CloudRequest<IList<Message>, MessageErrors?> Inbox(string messageType);
        CloudRequest<MessageErrors?> SendMessage(Message message);
        CloudRequest<MessageErrors?> UpdateMessage(Message message, Dictionary<string, object> data);
        CloudRequest<Message, MessageErrors?> GetMessage(Message message);
    }
}
