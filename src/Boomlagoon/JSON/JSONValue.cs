using System.Globalization;
using System.Text;

namespace Boomlagoon.JSON
{
    /// <summary>
    /// One JSON value: a number, string, object, array, boolean or null. Type tells which of Str,
    /// Number, Obj, Array and Boolean is set.
    /// </summary>
    public class JSONValue
    {
        /// <summary>
        /// A null value.
        /// </summary>
        public JSONValue()
        {
            Type = JSONValueType.Null;
        }

        /// <summary>
        /// Deep copy: an object or array value is copied too, so edits to one never show in the
        /// other.
        /// </summary>
        public JSONValue(JSONValue value)
        {
            Type = value.Type;
            Str = value.Str;
            Number = value.Number;
            Boolean = value.Boolean;
            if (value.Obj != null)
            {
                Obj = new JSONObject(value.Obj);
            }
            if (value.Array != null)
            {
                Array = new JSONArray(value.Array);
            }
        }

        public JSONValue(string str)
        {
            Type = JSONValueType.String;
            Str = str;
        }

        public JSONValue(double number)
        {
            Type = JSONValueType.Number;
            Number = number;
        }

        public JSONValue(bool boolean)
        {
            Type = JSONValueType.Boolean;
            Boolean = boolean;
        }

        public JSONValue(JSONObject obj)
        {
            Type = JSONValueType.Object;
            Obj = obj;
        }

        public JSONValue(JSONArray array)
        {
            Type = JSONValueType.Array;
            Array = array;
        }

        public JSONValueType Type { get; private set; }
        public string Str { get; private set; }
        public double Number { get; private set; }
        public bool Boolean { get; private set; }
        public JSONObject Obj { get; private set; }
        public JSONArray Array { get; private set; }

        /// <summary>
        /// JSON text of the value: strings quoted and escaped, numbers in the invariant culture.
        /// </summary>
        public override string ToString()
        {
            switch (Type)
            {
                case JSONValueType.String:
                    return Quote(Str);
                case JSONValueType.Number:
                    return Number.ToString("R", CultureInfo.InvariantCulture);
                case JSONValueType.Boolean:
                    return Boolean ? "true" : "false";
                case JSONValueType.Object:
                    return Obj.ToString();
                case JSONValueType.Array:
                    return Array.ToString();
                default:
                    return "null";
            }
        }

        /// <summary>
        /// Quotes a string for JSON: quote, backslash and control characters are escaped.
        /// </summary>
        internal static string Quote(string str)
        {
            if (str == null)
            {
                return "null";
            }

            StringBuilder quoted = new StringBuilder(str.Length + 2);
            quoted.Append('"');
            foreach (char c in str)
            {
                switch (c)
                {
                    case '"': quoted.Append("\\\""); break;
                    case '\\': quoted.Append("\\\\"); break;
                    case '\b': quoted.Append("\\b"); break;
                    case '\f': quoted.Append("\\f"); break;
                    case '\n': quoted.Append("\\n"); break;
                    case '\r': quoted.Append("\\r"); break;
                    case '\t': quoted.Append("\\t"); break;
                    default:
                        if (c < ' ')
                        {
                            quoted.Append("\\u").Append(((int)c).ToString("x4"));
                        }
                        else
                        {
                            quoted.Append(c);
                        }
                        break;
                }
            }
            quoted.Append('"');
            return quoted.ToString();
        }
    }
}
