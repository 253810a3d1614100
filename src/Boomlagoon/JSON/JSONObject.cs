/*
 * Parses JSON text into a JSONObject and writes a JSONObject back out as JSON text. Parse checks
 * for null, then runs the nested Reader, whose ReadObject, ReadArray and ReadValue call one
 * another recursively to build JSONObject, JSONArray and JSONValue trees. Every syntax error
 * inside the Reader is thrown as a FormatException, which Parse catches, logs through
 * JSONLogger.Error and turns into a null result. ToString writes each pair using JSONValue.Quote
 * for the key and JSONValue.ToString for the value.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Boomlagoon.JSON
{
    /// <summary>
    /// A JSON object: string keys, each with one JSONValue. Adding a key that is already there
    /// replaces its value.
    /// </summary>
    public class JSONObject
    {
        private readonly Dictionary<string, JSONValue> values = new Dictionary<string, JSONValue>();

        public JSONObject() { }

        /// <summary>
        /// Deep copy: every value goes through the JSONValue copy constructor.
        /// </summary>
        public JSONObject(JSONObject other)
        {
            foreach (KeyValuePair<string, JSONValue> pair in other.values)
            {
                values[pair.Key] = new JSONValue(pair.Value);
            }
        }

        public void Add(string key, JSONValue value)
        {
            // The indexer assignment overwrites an existing key instead of throwing, so in parsed
            // text such as {"a":1,"a":2} the later value wins. A null value is stored as is, and
            // ToString writes it as null.
            values[key] = value;
        }

        /// <summary>
        /// The value stored under key, or null when the key is missing.
        /// </summary>
        public JSONValue GetValue(string key)
        {
            JSONValue value;
            // On a miss, TryGetValue leaves value at its default, null, which is what the method
            // returns.
            values.TryGetValue(key, out value);
            return value;
        }

        /// <summary>
        /// JSON text of the object, keys in the order they were first added.
        /// </summary>
        public override string ToString()
        {
            StringBuilder objectString = new StringBuilder();
            objectString.Append('{');
            foreach (KeyValuePair<string, JSONValue> pair in values)
            {
                objectString.Append(JSONValue.Quote(pair.Key));
                objectString.Append(':');
                objectString.Append(pair.Value == null ? "null" : pair.Value.ToString());
                // Every pair is followed by a comma, and the final one is trimmed below. For
                // example, "a" and "b" give {"a":1,"b":true, before the trim.
                objectString.Append(',');
            }
            // With no pairs there is no trailing comma to remove, and the result is just {}.
            if (values.Count > 0)
            {
                objectString.Remove(objectString.Length - 1, 1);
            }
            objectString.Append('}');
            return objectString.ToString();
        }

        /// <summary>
        /// Parses JSON text that holds one object (whitespace around it is allowed). Malformed text
        /// is logged through JSONLogger.Error and gives null.
        /// </summary>
        public static JSONObject Parse(string jsonString)
        {
            if (jsonString == null)
            {
                JSONLogger.Error("JSON parse error: no text");
                return null;
            }

            try
            {
                Reader reader = new Reader(jsonString);
                reader.SkipWhitespace();
                // Only an object is accepted at the top level. An array or a bare scalar such as 5
                // fails here.
                if (reader.Peek() != '{')
                {
                    throw reader.Fail("expected '{'");
                }
                JSONObject result = reader.ReadObject();
                reader.SkipWhitespace();
                // Anything after the closing brace, as in {} x, is rejected; that text fails at
                // position 3.
                if (!reader.AtEnd)
                {
                    throw reader.Fail("unexpected text after the object");
                }
                return result;
            }
            catch (FormatException e)
            {
                JSONLogger.Error(e.Message);
                return null;
            }
        }

        /// <summary>
        /// Recursive-descent reader over the text; every syntax error is a FormatException.
        /// </summary>
        private class Reader
        {
            /// <summary>
            /// Caps the nesting of objects and arrays so that deeply nested text fails with a
            /// FormatException rather than exhausting the call stack through the recursion.
            /// </summary>
            private const int MaxDepth = 256;

            private readonly string text;
            /// <summary>
            /// Index of the next unread character. It only moves forward.
            /// </summary>
            private int position;
            /// <summary>
            /// Count of objects and arrays currently open. Enter raises it, and every successful
            /// return from ReadObject or ReadArray lowers it again.
            /// </summary>
            private int depth;

            public Reader(string text)
            {
                this.text = text;
            }

            public bool AtEnd
            {
                get { return position >= text.Length; }
            }

            /// <summary>
            /// The next character, or '\0' at the end of the text.
            /// </summary>
            public char Peek()
            {
                // Returning '\0' at the end lets each caller's character test fail normally
                // without a separate bounds check.
                return AtEnd ? '\0' : text[position];
            }

            /// <summary>
            /// Returns the exception rather than throwing it, so callers write throw Fail(...). The
            /// message carries the current position.
            /// </summary>
            public FormatException Fail(string reason)
            {
                return new FormatException(string.Format("JSON parse error at position {0}: {1}", position, reason));
            }

            public void SkipWhitespace()
            {
                // Only space, tab, newline and carriage return count as whitespace.
                while (!AtEnd && (text[position] == ' ' || text[position] == '\t' || text[position] == '\n' || text[position] == '\r'))
                {
                    position++;
                }
            }

            private void Expect(char c)
            {
                if (Peek() != c)
                {
                    throw Fail(string.Format("expected '{0}'", c));
                }
                position++;
            }

            public JSONObject ReadObject()
            {
                Enter();
                Expect('{');
                JSONObject obj = new JSONObject();
                SkipWhitespace();
                // An empty object is closed here. Without this check the loop below would demand a
                // key.
                if (Peek() == '}')
                {
                    position++;
                    depth--;
                    return obj;
                }
                while (true)
                {
                    SkipWhitespace();
                    // A trailing comma such as {"a":1,} lands here, because after the comma the
                    // next character is '}', not '"'.
                    if (Peek() != '"')
                    {
                        throw Fail("expected a string key");
                    }
                    string key = ReadString();
                    SkipWhitespace();
                    Expect(':');
                    obj.Add(key, ReadValue());
                    SkipWhitespace();
                    if (Peek() == ',')
                    {
                        position++;
                        continue;
                    }
                    Expect('}');
                    depth--;
                    return obj;
                }
            }

            private JSONArray ReadArray()
            {
                Enter();
                Expect('[');
                JSONArray array = new JSONArray();
                SkipWhitespace();
                // Handles the empty array. A trailing comma, as in [1,], instead reaches ReadValue
                // with ']' and fails with "expected a value".
                if (Peek() == ']')
                {
                    position++;
                    depth--;
                    return array;
                }
                while (true)
                {
                    array.Add(ReadValue());
                    SkipWhitespace();
                    if (Peek() == ',')
                    {
                        position++;
                        continue;
                    }
                    Expect(']');
                    depth--;
                    return array;
                }
            }

            private void Enter()
            {
                // The increment comes first, so level 256 is allowed and level 257 fails.
                if (++depth > MaxDepth)
                {
                    throw Fail("nested too deeply");
                }
            }

            private JSONValue ReadValue()
            {
                SkipWhitespace();
                char c = Peek();
                switch (c)
                {
                    case '{':
                        return new JSONValue(ReadObject());
                    case '[':
                        return new JSONValue(ReadArray());
                    case '"':
                        return new JSONValue(ReadString());
                    case 't':
                        ReadWord("true");
                        return new JSONValue(true);
                    case 'f':
                        ReadWord("false");
                        return new JSONValue(false);
                    case 'n':
                        ReadWord("null");
                        // The JSON literal null becomes a JSONValue of Null type, not a C# null.
                        return new JSONValue();
                    default:
                        // A number may start only with '-' or a digit, so +1 and .5 are rejected.
                        if (c == '-' || (c >= '0' && c <= '9'))
                        {
                            return new JSONValue(ReadNumber());
                        }
                        throw Fail("expected a value");
                }
            }

            private void ReadWord(string word)
            {
                // Near the end of the text, fewer characters remain than word.Length, so the
                // comparison is nonzero and fails. A longer run such as truex passes here, and the
                // leftover x is then rejected by the caller's next Expect.
                if (string.CompareOrdinal(text, position, word, 0, word.Length) != 0)
                {
                    throw Fail(string.Format("expected '{0}'", word));
                }
                position += word.Length;
            }

            private string ReadString()
            {
                Expect('"');
                StringBuilder str = new StringBuilder();
                while (true)
                {
                    if (AtEnd)
                    {
                        throw Fail("unterminated string");
                    }
                    // The character is consumed before it is examined, so after a backslash the
                    // position already points at the escape letter.
                    char c = text[position++];
                    if (c == '"')
                    {
                        return str.ToString();
                    }
                    // Raw characters below space, such as a literal newline, must appear escaped
                    // inside a JSON string.
                    if (c < ' ')
                    {
                        throw Fail("control character in string");
                    }
                    if (c != '\\')
                    {
                        str.Append(c);
                        continue;
                    }
                    // A backslash at the very end of the text gives '\0' here, which falls to the
                    // bad-escape case.
                    char escaped = Peek();
                    position++;
                    switch (escaped)
                    {
                        case '"': str.Append('"'); break;
                        case '\\': str.Append('\\'); break;
                        case '/': str.Append('/'); break;
                        case 'b': str.Append('\b'); break;
                        case 'f': str.Append('\f'); break;
                        case 'n': str.Append('\n'); break;
                        case 'r': str.Append('\r'); break;
                        case 't': str.Append('\t'); break;
                        case 'u':
                            int code;
                            if (position + 4 > text.Length
                                || !int.TryParse(text.Substring(position, 4), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out code))
                            {
                                throw Fail("bad \\u escape");
                            }
                            str.Append((char)code);
                            position += 4;
                            break;
                        default:
                            throw Fail("bad escape");
                    }
                }
            }

            /// <summary>
            /// JSON number grammar: -?(0|[1-9][0-9]*)(\.[0-9]+)?([eE][+-]?[0-9]+)?
            /// </summary>
            private double ReadNumber()
            {
                // The grammar is walked character by character only to find where the number ends.
                // The whole span is then handed to double.Parse.
                int start = position;
                if (Peek() == '-')
                {
                    position++;
                }
                // A leading zero is consumed on its own. In 01 the number ends after the 0, and
                // the stray 1 is then rejected by the caller.
                if (Peek() == '0')
                {
                    position++;
                }
                else
                {
                    ReadDigits();
                }
                if (Peek() == '.')
                {
                    position++;
                    // A digit is required after the point, so 1. fails with "expected a digit".
                    ReadDigits();
                }
                if (Peek() == 'e' || Peek() == 'E')
                {
                    position++;
                    if (Peek() == '+' || Peek() == '-')
                    {
                        position++;
                    }
                    ReadDigits();
                }
                // The invariant culture makes '.' the decimal separator whatever the machine's
                // locale. For example, -12.5e3 spans seven characters and parses to -12500.
                return double.Parse(text.Substring(start, position - start), NumberStyles.Float, CultureInfo.InvariantCulture);
            }

            private void ReadDigits()
            {
                int start = position;
                while (Peek() >= '0' && Peek() <= '9')
                {
                    position++;
                }
                // At least one digit is required. This catches a bare minus sign, a dot with no
                // fraction, and an exponent with no digits.
                if (position == start)
                {
                    throw Fail("expected a digit");
                }
            }
        }
    }
}
