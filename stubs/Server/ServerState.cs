// Stand-in for the game's servers: what the server stand-in was sent, kept in memory, and the answers made from it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;

namespace Server
{
    /// <summary>
    /// Requests carry url-encoded forms; answers are JSON. Endpoints:
    /// <list type="bullet">
    /// <item>POST /pull (user_id, user_key, egl_error when the game met a graphics error, which
    /// is counted on the player): the web service's pull. Without an id (or id -1),
    /// or with a key that does not match, a new player is registered (next id, new 8-letter key);
    /// an id and key the server does not know (it was restarted) are taken in as they are.
    /// Answers {"user_id", "user_key", "properties", "undelivered"} and hands the undelivered
    /// currencies over (they are cleared here).</item>
    /// <item>GET /users: the players, each with its id, key and undelivered currencies.</item>
    /// <item>POST /give (user_id, then currency=amount fields such as Gold=5): currencies for
    /// that player's next pull.</item>
    /// <item>GET, POST /properties: the server settings every pull sends; a posted field sets
    /// one, an empty value removes it.</item>
    /// <item>GET, POST /products: the in-app products; a post (identifier, price,
    /// formatted_price, any other fields) adds one or replaces the one of that identifier.</item>
    /// <item>GET, POST /games: the studio's games the promotion lists; a post (package, name)
    /// adds one or replaces the one of that package.</item>
    /// <item>GET, POST /analytics: analytics hits, listed in the order they came.</item>
    /// <item>GET, POST /cig2-loc/error.php: crash reports, listed in the order they came.</item>
    /// <item>GET, POST /codes (code, currency=amount fields, expired=true): the gift codes a
    /// player may redeem once each; the code FRIENDCODE holds what a friend code gives.</item>
    /// <item>POST /cloud/register (device, game): a new install, answered {"install"}; GET
    /// /cloud/installs lists them.</item>
    /// <item>POST /cloud/create and /cloud/link (install, name, password): a new player name, or
    /// the one whose password matches; answered {"player", "name"}.</item>
    /// <item>POST /cloud/send (install, recipient, type, data), /cloud/inbox (player, type),
    /// /cloud/update (id, version, data; the version must be the current one, which it then
    /// raises) and /cloud/message (id): the players' messages, each {"id", "version", "from",
    /// "recipient", "type", "data"}.</item>
    /// <item>POST /cloud/score (sagid, username, country, primary to quaternary, any other
    /// fields): a player's scores, replacing the earlier ones of that sagid. POST /cloud/boards
    /// (sagid, country, size): {"rank", "global_top", "global_local", "country_top",
    /// "country_local"}, each board {"first_rank", "entries"}, best first; a local board is the
    /// size entries around that sagid.</item>
    /// <item>POST /redeem (user_id, user_key, code): a gift code, or another player's key as a
    /// friend code (each once, at most 50 friend codes). Answers the reward as a JSON dictionary
    /// of currencies, or a word: GIFTCODE_ALREADY_USED, GIFTCODE_EXPIRED, FRIENDCODE_ALREADY_USED,
    /// FRIENDCODE_LIMIT_REACHED, UNKNOWN_CODE.</item>
    /// </list>
    /// </summary>
    public class ServerState
    {
        private const string KeyLetters = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";

        private readonly SortedDictionary<long, User> _users = new SortedDictionary<long, User>();
        private readonly Dictionary<string, string> _properties = new Dictionary<string, string>();
        private readonly List<Dictionary<string, string>> _products = new List<Dictionary<string, string>>();
        private readonly List<Dictionary<string, string>> _games = new List<Dictionary<string, string>>();
        private readonly List<Dictionary<string, string>> _analytics = new List<Dictionary<string, string>>();
        private readonly List<Dictionary<string, string>> _crashReports = new List<Dictionary<string, string>>();
        private readonly Dictionary<string, Dictionary<string, string>> _codes = new Dictionary<string, Dictionary<string, string>>();
        private const int FriendCodeLimit = 50;
        private readonly List<string> _installs = new List<string>();
        private readonly Dictionary<string, Dictionary<string, string>> _playerNames = new Dictionary<string, Dictionary<string, string>>();
        private readonly List<Dictionary<string, object>> _messages = new List<Dictionary<string, object>>();
        private readonly Dictionary<string, Dictionary<string, object>> _scores = new Dictionary<string, Dictionary<string, object>>();
        private readonly Random _random = new Random();

        /// <summary>Answers one request; returns the HTTP status.</summary>
        public int Handle(string method, string path, string body, out string reply)
        {
            Dictionary<string, string> form = ParseForm(body);
            object answer;
            switch (method + " " + path)
            {
                case "POST /pull":
                    answer = Pull(form);
                    break;
                case "GET /users":
                    answer = _users.Values.Select(user => user.Describe()).ToList();
                    break;
                case "POST /give":
                    answer = Give(form);
                    break;
                case "POST /properties":
                    foreach (KeyValuePair<string, string> field in form)
                    {
                        if (field.Value.Length == 0)
                        {
                            _properties.Remove(field.Key);
                        }
                        else
                        {
                            _properties[field.Key] = field.Value;
                        }
                    }
                    answer = _properties;
                    break;
                case "GET /properties":
                    answer = _properties;
                    break;
                case "POST /products":
                    answer = AddOrReplace(_products, form, "identifier");
                    break;
                case "GET /products":
                    answer = _products;
                    break;
                case "POST /games":
                    answer = AddOrReplace(_games, form, "package");
                    break;
                case "GET /games":
                    answer = _games;
                    break;
                case "POST /analytics":
                    _analytics.Add(form);
                    answer = form;
                    break;
                case "GET /analytics":
                    answer = _analytics;
                    break;
                case "POST /cig2-loc/error.php":
                    _crashReports.Add(form);
                    answer = form;
                    break;
                case "GET /cig2-loc/error.php":
                    answer = _crashReports;
                    break;
                case "POST /codes":
                    if (form.TryGetValue("code", out string code))
                    {
                        _codes[code] = form;
                    }
                    answer = _codes.Values;
                    break;
                case "GET /codes":
                    answer = _codes.Values;
                    break;
                case "POST /redeem":
                    answer = Redeem(form);
                    break;
                case "POST /cloud/register":
                    _installs.Add(Guid.NewGuid().ToString());
                    answer = new Dictionary<string, string> { { "install", _installs.Last() } };
                    break;
                case "GET /cloud/installs":
                    answer = _installs;
                    break;
                case "POST /cloud/create":
                case "POST /cloud/link":
                    answer = Join(form, path == "/cloud/create");
                    break;
                case "POST /cloud/send":
                    _messages.Add(new Dictionary<string, object>
                    {
                        { "id", Guid.NewGuid().ToString() }, { "version", 1 }, { "from", form.GetValueOrDefault("install") },
                        { "recipient", form.GetValueOrDefault("recipient") }, { "type", form.GetValueOrDefault("type") }, { "data", form.GetValueOrDefault("data") },
                    });
                    answer = _messages.Last();
                    break;
                case "POST /cloud/inbox":
                    answer = new Dictionary<string, object> { { "messages", _messages.Where(m => (string)m["recipient"] == form.GetValueOrDefault("player") && (string)m["type"] == form.GetValueOrDefault("type")) } };
                    break;
                case "POST /cloud/update":
                case "POST /cloud/message":
                    answer = Message(form, path == "/cloud/update");
                    break;
                case "POST /cloud/score":
                    _scores[form.GetValueOrDefault("sagid") ?? string.Empty] = form.ToDictionary(field => field.Key, field => field.Key.EndsWith("ary") && int.TryParse(field.Value, out int score) ? score : (object)field.Value);
                    answer = form;
                    break;
                case "POST /cloud/boards":
                    answer = Boards(form);
                    break;
                default:
                    answer = null;
                    break;
            }
            if (answer == null)
            {
                reply = "{\"error\":\"unknown endpoint or player, or missing field\"}";
                return 404;
            }
            reply = answer as string ?? JsonSerializer.Serialize(answer);
            return 200;
        }

        private object Pull(Dictionary<string, string> form)
        {
            User user = null;
            long id;
            string key;
            if (form.TryGetValue("user_id", out string idText) && long.TryParse(idText, out id) && id > 0
                && form.TryGetValue("user_key", out key) && key.Length > 0)
            {
                if (!_users.TryGetValue(id, out user))
                {
                    user = new User(id, key);
                    _users[id] = user;
                }
                else if (user.Key != key)
                {
                    user = null;
                }
            }
            if (user == null)
            {
                long next = _users.Count == 0 ? 1 : _users.Keys.Last() + 1;
                user = new User(next, NewKey());
                _users[next] = user;
            }
            if (form.ContainsKey("egl_error"))
            {
                user.EglErrors++;
            }
            Dictionary<string, object> answer = new Dictionary<string, object>
            {
                { "user_id", user.Id },
                { "user_key", user.Key },
                { "properties", _properties },
                { "undelivered", new Dictionary<string, decimal>(user.Undelivered) }
            };
            user.Undelivered.Clear();
            return answer;
        }

        private object Give(Dictionary<string, string> form)
        {
            User user;
            if (!form.TryGetValue("user_id", out string idText) || !long.TryParse(idText, out long id) || !_users.TryGetValue(id, out user))
            {
                return null;
            }
            foreach (KeyValuePair<string, string> field in form)
            {
                if (field.Key != "user_id" && decimal.TryParse(field.Value, NumberStyles.Number, CultureInfo.InvariantCulture, out decimal amount))
                {
                    user.Undelivered.TryGetValue(field.Key, out decimal before);
                    user.Undelivered[field.Key] = before + amount;
                }
            }
            return user.Describe();
        }

        private object Redeem(Dictionary<string, string> form)
        {
            if (!form.TryGetValue("user_id", out string idText) || !long.TryParse(idText, out long id) || !_users.TryGetValue(id, out User user)
                || !form.TryGetValue("code", out string code))
            {
                return null;
            }
            Dictionary<string, string> reward;
            User friend = _users.Values.FirstOrDefault(other => other.Key == code && other != user);
            if (friend != null)
            {
                if (user.Redeemed.Contains(code))
                {
                    return "FRIENDCODE_ALREADY_USED";
                }
                if (user.Redeemed.Count(redeemed => _users.Values.Any(other => other.Key == redeemed)) >= FriendCodeLimit)
                {
                    return "FRIENDCODE_LIMIT_REACHED";
                }
                _codes.TryGetValue("FRIENDCODE", out reward);
            }
            else if (code == "FRIENDCODE" || !_codes.TryGetValue(code, out reward))
            {
                return "UNKNOWN_CODE";
            }
            else if (reward.TryGetValue("expired", out string expired) && expired == "true")
            {
                return "GIFTCODE_EXPIRED";
            }
            else if (user.Redeemed.Contains(code))
            {
                return "GIFTCODE_ALREADY_USED";
            }
            user.Redeemed.Add(code);
            Dictionary<string, decimal> currencies = new Dictionary<string, decimal>();
            foreach (KeyValuePair<string, string> field in reward ?? new Dictionary<string, string>())
            {
                if (decimal.TryParse(field.Value, NumberStyles.Number, CultureInfo.InvariantCulture, out decimal amount))
                {
                    currencies[field.Key] = amount;
                }
            }
            return JsonSerializer.Serialize(currencies);
        }

        private object Join(Dictionary<string, string> form, bool create)
        {
            string name = form.GetValueOrDefault("name") ?? string.Empty;
            _playerNames.TryGetValue(name, out Dictionary<string, string> player);
            if (create && player != null)
            {
                return Error("DuplicatePlayername");
            }
            if (create)
            {
                player = new Dictionary<string, string> { { "player", Guid.NewGuid().ToString() }, { "name", name }, { "password", form.GetValueOrDefault("password") } };
                _playerNames[name] = player;
            }
            else if (player == null || player["password"] != form.GetValueOrDefault("password"))
            {
                return Error(player == null ? "PlayernameNotFound" : "IncorrectPassword");
            }
            return new Dictionary<string, string> { { "player", player["player"] }, { "name", name } };
        }

        private object Message(Dictionary<string, string> form, bool update)
        {
            Dictionary<string, object> message = _messages.FirstOrDefault(m => (string)m["id"] == form.GetValueOrDefault("id"));
            if (message == null)
            {
                return Error("GeneralError");
            }
            if (update)
            {
                if (message["version"].ToString() != form.GetValueOrDefault("version"))
                {
                    return Error("ConcurrencyError");
                }
                message["version"] = (int)message["version"] + 1;
                message["data"] = form.GetValueOrDefault("data");
            }
            return new Dictionary<string, object> { { "message", message } };
        }

        private object Boards(Dictionary<string, string> form)
        {
            string sagid = form.GetValueOrDefault("sagid");
            int.TryParse(form.GetValueOrDefault("size"), out int size);
            List<Dictionary<string, object>> global = _scores.Values.OrderByDescending(s => Score(s, "primary")).ThenByDescending(s => Score(s, "secondary"))
                .ThenByDescending(s => Score(s, "tertiary")).ThenByDescending(s => Score(s, "quaternary")).ToList();
            List<Dictionary<string, object>> country = global.Where(s => s.GetValueOrDefault("country") as string == form.GetValueOrDefault("country")).ToList();
            return new Dictionary<string, object>
            {
                { "rank", global.FindIndex(s => s["sagid"] as string == sagid) + 1 },
                { "global_top", Board(global, 0, size) }, { "global_local", Around(global, sagid, size) },
                { "country_top", Board(country, 0, size) }, { "country_local", Around(country, sagid, size) },
            };
        }

        private static int Score(Dictionary<string, object> scores, string name)
        {
            return scores.GetValueOrDefault(name) as int? ?? 0;
        }

        private static object Around(List<Dictionary<string, object>> board, string sagid, int size)
        {
            int index = board.FindIndex(s => s["sagid"] as string == sagid);
            return index < 0 ? Board(board, 0, 0) : Board(board, Math.Max(0, index - size / 2), size);
        }

        private static object Board(List<Dictionary<string, object>> board, int first, int size)
        {
            return new Dictionary<string, object> { { "first_rank", first + 1 }, { "entries", board.Skip(first).Take(size) } };
        }

        private static object Error(string word)
        {
            return new Dictionary<string, string> { { "error", word } };
        }

        private static object AddOrReplace(List<Dictionary<string, string>> list, Dictionary<string, string> form, string key)
        {
            if (!form.TryGetValue(key, out string value))
            {
                return null;
            }
            list.RemoveAll(item => item[key] == value);
            list.Add(form);
            return form;
        }

        private string NewKey()
        {
            string key;
            do
            {
                char[] letters = new char[8];
                for (int i = 0; i < letters.Length; i++)
                {
                    letters[i] = KeyLetters[_random.Next(KeyLetters.Length)];
                }
                key = new string(letters);
            }
            while (_users.Values.Any(user => user.Key == key));
            return key;
        }

        private static Dictionary<string, string> ParseForm(string body)
        {
            Dictionary<string, string> form = new Dictionary<string, string>();
            foreach (string pair in body.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                int equals = pair.IndexOf('=');
                string name = equals < 0 ? pair : pair.Substring(0, equals);
                string value = equals < 0 ? string.Empty : pair.Substring(equals + 1);
                form[Unescape(name)] = Unescape(value);
            }
            return form;
        }

        private static string Unescape(string text)
        {
            return Uri.UnescapeDataString(text.Replace('+', ' '));
        }

        /// <summary>A registered player.</summary>
        private sealed class User
        {
            public User(long id, string key)
            {
                Id = id;
                Key = key;
            }

            public long Id { get; }

            public string Key { get; }

            public Dictionary<string, decimal> Undelivered { get; } = new Dictionary<string, decimal>();

            /// <summary>The gift and friend codes this player has redeemed.</summary>
            public HashSet<string> Redeemed { get; } = new HashSet<string>();

            /// <summary>The graphics (EGL) errors the game reported with its pulls.</summary>
            public int EglErrors { get; set; }

            public Dictionary<string, object> Describe()
            {
                return new Dictionary<string, object> { { "user_id", Id }, { "user_key", Key }, { "undelivered", Undelivered }, { "egl_errors", EglErrors } };
            }
        }
    }
}
