/*
 * Wraps one named storage dictionary and pushes it to the server as a message. TrySendToServer
 * runs a coroutine inside a CloudRequest. The coroutine fetches the Inbox for the storage key,
 * sends a new message when that inbox is empty, and otherwise updates the first message. On a
 * concurrency conflict, the local dictionary is overwritten with the server's copy and the
 * conflict is still reported, so a later send starts from the server's data.
 */
using System.Collections;
using System.Collections.Generic;

namespace IXBERO.Cloud
{
    public class SSPStorage
    {
        private IMessageController _messageController;
        private IPlayernameController _playernames;

        /// <summary>
        /// Held by reference, not copied: the dictionary given to the constructor is the one read
        /// and rewritten here, so changes show up wherever else that instance is held.
        /// </summary>
        private Dictionary<string, object> _storage;
        private string _storageKey;

        public SSPStorage(string storageKey, Dictionary<string, object> storage, IMessageController messageController, IPlayernameController playernameController)
        {
            _storageKey = storageKey;
            _messageController = messageController;
            _playernames = playernameController;
            _storage = storage;
        }

        public Dictionary<string, object> Contents
        {
            get
            {
                return _storage;
            }
            // Copies entries into the existing dictionary instead of swapping the reference, so
            // the shared instance stays the same object.
            private set
            {
                var c = Contents;
                c.Clear();

                foreach (var item in value)
                    c.Add(item.Key, item.Value);
            }
        }

        public CloudRequest<MessageErrors?> TrySendToServer()
        {
            return new CloudRequest<MessageErrors?>(CoTrySendToServer());
        }

        private IEnumerator CoTrySendToServer()
        {
            // Each call is yielded so the coroutine resumes only after it has finished, before its
            // Error or Result is read.
            var inboxCall = _messageController.Inbox(_storageKey);

            yield return inboxCall;

            if (inboxCall.Error != null)
            {
                yield return new YieldError<MessageErrors?>(inboxCall.Error);
            }

            if (inboxCall.Result.Count == 0)
            {
                var newMessageCall = _messageController.SendMessage(new Message(_playernames.PlayerUuid, _storageKey, Contents));

                yield return newMessageCall;

                if (newMessageCall.Error != null)
                {
                    yield return new YieldError<MessageErrors?>(newMessageCall.Error);
                }
            }
            else
            {
                // Only the first inbox message is treated as the storage record; any others are
                // left alone.
                var storageMessage = inboxCall.Result[0];
                var updateCall = _messageController.UpdateMessage(storageMessage, Contents);

                yield return updateCall;

                if (updateCall.Error != null)
                {
                    if (updateCall.Error == MessageErrors.ConcurrencyError)
                    {
                        var fetchNewVersionCall = _messageController.GetMessage(storageMessage);

                        yield return fetchNewVersionCall;

                        if (fetchNewVersionCall.Error != null)
                        {
                            yield return new YieldError<MessageErrors?>(fetchNewVersionCall.Error);
                        }

                        // Replacing the entries in place keeps the shared dictionary in step with
                        // the server version just fetched, which discards unsent local changes.
                        Contents.Clear();
                        foreach (var item in fetchNewVersionCall.Result.Data)
                            Contents.Add(item.Key, item.Value);

                        yield return new YieldError<MessageErrors?>(MessageErrors.ConcurrencyError);
                    }
                    else
                    {
                        yield return new YieldError<MessageErrors?>(updateCall.Error);
                    }
                }
            }
        }
    }
}
