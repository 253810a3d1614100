/*
 * Keeps the player's online identity and talks to the cloud server for that identity and for
 * messages. The constructor loads the install id, the player id, the name and the login flag from
 * the Player storage, and every later change to them goes through Save. Requests are coroutines.
 * Post builds the form, Failure turns the reply into an error enum value, and each CloudRequest
 * carries back either a YieldError or a YieldResult. Message requests pass through CoMessages,
 * which first requires a linked, logged-in player.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using IXBERO.Cloud.Extensions;
using IXBERO.Storage;
using UnityEngine;

namespace IXBERO.Cloud
{
    /// <summary>
    /// Player names on the game's cloud server (CIGGameConstants.ServerUrl + "/cloud/"), and the
    /// messages of the logged-in player. The identity is kept in the Player storage.
    /// </summary>
    public class PlayernameController : IPlayernameController, IMessageController
    {
        /// <summary>
        /// Key of the Player storage dictionary that holds "install", "player", "name" and
        /// "loggedIn".
        /// </summary>
        private const string StorageKey = "Playernames";

        private string _quanoTroGameId;
        private int _gameId;
        private string _uniqueDeviceId;

        public PlayernameController(string quanoTroGameId, int gameId, string uniqueDeviceId)
        {
            _quanoTroGameId = quanoTroGameId;
            _gameId = gameId;
            _uniqueDeviceId = uniqueDeviceId;

            // With the defaults passed here, missing keys leave the ids and the name null and the
            // login flag false, so IsInstallRegistered and IsLinkedToPlayerName report false.
            Dictionary<string, object> stored = Storage.Storage.Get(StorageLifecycle.Player).GetDictionary(StorageKey);
            InstallUuid = stored.Get("install", null) as string;
            PlayerUuid = stored.Get("player", null) as string;
            PlayerName = stored.Get("name", null) as string;
            IsPlayerLoggedIn = stored.GetBoolean("loggedIn", false);
        }

        public string InstallUuid { get; private set; }
        public string PlayerUuid { get; private set; }
        public string PlayerName { get; private set; }
        public bool IsInstallRegistered { get { return InstallUuid != null; } }
        public bool IsLinkedToPlayerName { get { return PlayerUuid != null; } }
        public bool IsPlayerLoggedIn { get; private set; }

        /// <summary>At least 6 characters.</summary>
        public bool IsValidPassword(string password)
        {
            return password != null && password.Length >= 6;
        }

        /// <summary>3 to 16 letters, digits or underscores.</summary>
        public bool IsValidPlayername(string playername)
        {
            // The pattern is anchored, so the whole name must match. "ab" and "a-b" fail, and
            // "ab_12" passes.
            return playername != null && Regex.IsMatch(playername, "^[A-Za-z0-9_]{3,16}$");
        }

        public void RegisterInstall()
        {
            CloudRequestRunner.StartCoroutine(CoRegisterInstall());
        }

        /// <summary>The name stays linked; messages wait for the next login.</summary>
        public void LogOutPlayer()
        {
            IsPlayerLoggedIn = false;
            Save();
        }

        public CloudRequest<PlayernameErrors?> CreatePlayerName(string playername, string password)
        {
            // Creating and linking both use CoJoin and differ only in the endpoint they post to.
            return new CloudRequest<PlayernameErrors?>(CoJoin("create", playername, password));
        }

        public CloudRequest<PlayernameErrors?> LinkToPlayerName(string playername, string password)
        {
            return new CloudRequest<PlayernameErrors?>(CoJoin("link", playername, password));
        }

        public CloudRequest<IList<Message>, MessageErrors?> Inbox(string messageType)
        {
            // Posts PlayerUuid and the type. Each element of the reply's messages array becomes a
            // Message through ReadMessage.
            return new CloudRequest<IList<Message>, MessageErrors?>(CoMessages("inbox",
                reply => new YieldResult<IList<Message>>(reply["messages"].AsArray().Select(ReadMessage).ToList()),
                "player", PlayerUuid, "type", messageType));
        }

        public CloudRequest<MessageErrors?> SendMessage(Message message)
        {
            // The sender is identified by the install id, yet CoMessages still requires a
            // logged-in player. A null result means success yields nothing beyond the absence of
            // an error.
            return new CloudRequest<MessageErrors?>(CoMessages("send", null,
                "install", InstallUuid, "recipient", message.RecipientUuid, "type", message.MessageType, "data", WriteData(message.Data)));
        }

        /// <summary>Fails with ConcurrencyError when the server's copy is newer than message.Version.</summary>
        public CloudRequest<MessageErrors?> UpdateMessage(Message message, Dictionary<string, object> data)
        {
            return new CloudRequest<MessageErrors?>(CoMessages("update", reply =>
            {
                // On success the local Message takes the server's new version, so the next
                // UpdateMessage on it sends the version the server now holds. Returning null
                // yields no result.
                message.Version = (int)reply["message"]["version"];
                return null;
            }, "id", message.Id, "version", message.Version.ToString(), "data", WriteData(data)));
        }

        public CloudRequest<Message, MessageErrors?> GetMessage(Message message)
        {
            return new CloudRequest<Message, MessageErrors?>(CoMessages("message",
                reply => new YieldResult<Message>(ReadMessage(reply["message"])), "id", message.Id));
        }

        /// <summary>Posts the fields (name, value pairs) to the cloud endpoint.</summary>
        internal static WWW Post(string endpoint, params string[] fields)
        {
            WWWForm form = new WWWForm();
            // Fields come as name and value pairs, and a null value is sent as an empty string.
            // For example, "a", "1", "b", null adds a=1 and b as empty.
            for (int i = 0; i < fields.Length; i += 2)
            {
                form.AddField(fields[i], fields[i + 1] ?? string.Empty);
            }
            return new WWW(CIGGameConstants.ServerUrl + "/cloud/" + endpoint, form);
        }

        /// <summary>
        /// Null when the request succeeded; else the server's error word as a T, NoInternet when
        /// the server was not reached, GeneralError (the first value) for a word T lacks.
        /// </summary>
        internal static T? Failure<T>(WWW request) where T : struct
        {
            // A transport error stands for NoInternet, and the body is not read. Otherwise the
            // reply's "error" field decides: no field means success, {"error":"IncorrectPassword"}
            // gives PlayernameErrors.IncorrectPassword, and an unknown word gives default(T),
            // which is GeneralError.
            JsonNode error = request.error != null ? JsonValue.Create("NoInternet") : JsonNode.Parse(request.text)["error"];
            T value;
            return error == null ? (T?)null : Enum.TryParse((string)error, out value) ? value : default(T);
        }

        private IEnumerator CoRegisterInstall()
        {
            WWW request = Post("register", "device", _uniqueDeviceId, "game", _quanoTroGameId);
            yield return request;
            // PlayernameErrors has no NoInternet member, so a server that was not reached maps to
            // GeneralError here. Only whether the result is non-null matters.
            if (Failure<PlayernameErrors>(request) != null)
            {
                Debug.LogWarning("PlayernameController: the install was not registered (" + (request.error ?? request.text) + ").");
                yield break;
            }
            // Only the install id changes here; the player link and the login flag keep their
            // values.
            InstallUuid = (string)JsonNode.Parse(request.text)["install"];
            Save();
        }

        /// <summary>Creates or links the player name; on success the player is linked and logged in.</summary>
        private IEnumerator CoJoin(string endpoint, string playername, string password)
        {
            // InstallUuid is posted as it stands, so an install that is not registered sends an
            // empty install field.
            WWW request = Post(endpoint, "install", InstallUuid, "name", playername, "password", password);
            yield return request;
            PlayernameErrors? error = Failure<PlayernameErrors>(request);
            if (error != null)
            {
                yield return new YieldError<PlayernameErrors?>(error);
            }
            JsonNode reply = JsonNode.Parse(request.text);
            PlayerUuid = (string)reply["player"];
            PlayerName = (string)reply["name"];
            // Both creating and linking log the player in, and CoMessages requires this.
            IsPlayerLoggedIn = true;
            Save();
        }

        /// <summary>
        /// A message request of the logged-in player; result makes the request's result from the
        /// reply (null for none).
        /// </summary>
        private IEnumerator CoMessages(string endpoint, Func<JsonNode, YieldReturn> result, params string[] fields)
        {
            // Both a linked name and the login flag are needed. LogOutPlayer clears only the flag,
            // so a logged-out player keeps PlayerUuid but gets PlayernamesNotLoggedIn.
            if (!IsLinkedToPlayerName || !IsPlayerLoggedIn)
            {
                yield return new YieldError<MessageErrors?>(MessageErrors.PlayernamesNotLoggedIn);
            }
            WWW request = Post(endpoint, fields);
            yield return request;
            // MessageErrors has a NoInternet member, so a server that was not reached maps to it
            // here.
            MessageErrors? error = Failure<MessageErrors>(request);
            if (error != null)
            {
                yield return new YieldError<MessageErrors?>(error);
            }
            // result runs only after a reply without an error. A null result, or a null value from
            // it, yields nothing more, as in SendMessage and UpdateMessage.
            YieldReturn returned = result == null ? null : result(JsonNode.Parse(request.text));
            if (returned != null)
            {
                yield return returned;
            }
        }

        /// <summary>Message data travels in the storage's own format, so its values keep their types.</summary>
        private static string WriteData(IDictionary<string, object> data)
        {
            // The data is copied into a new Dictionary and written, and the UTF-8 bytes become the
            // text of a form field. ReadMessage reverses these steps.
            return Encoding.UTF8.GetString(StorageFormat.Write(new Dictionary<string, object>(data)));
        }

        private static Message ReadMessage(JsonNode message)
        {
            // Id and Version are taken from the reply so that later UpdateMessage and GetMessage
            // calls address the same server copy.
            return new Message((string)message["recipient"], (string)message["type"], StorageFormat.Read(Encoding.UTF8.GetBytes((string)message["data"])))
            {
                FromInstallUuid = (string)message["from"],
                Id = (string)message["id"],
                Version = (int)message["version"],
            };
        }

        private void Save()
        {
            Dictionary<string, object> stored = Storage.Storage.Get(StorageLifecycle.Player).GetDictionary(StorageKey);
            stored["install"] = InstallUuid;
            stored["player"] = PlayerUuid;
            stored["name"] = PlayerName;
            stored["loggedIn"] = IsPlayerLoggedIn;
            // Saves the Player storage right away, so a change to the identity does not wait for
            // the game's next save.
            Storage.Storage.SaveLifecycle(StorageLifecycle.Player, true);
        }
    }
}
