/*
 * Reads typed fields from a JSON object and returns the caller's default whenever the key is
 * absent or the value has a different JSON type. Callers therefore never handle missing or
 * mistyped fields themselves.
 */
using System;
using IXBERO.Cloud.Boomlagoon.JSON;
using Boomlagoon.JSON;

namespace IXBERO.Cloud
{
    public class JSONParse
    {
        static public int IntField(JSONObject json, string key, int defaultValue)
        {
            JSONValue v = json.GetValue(key);
            // A numeric string such as "5" has type String, not Number, so it yields the default.
            if (v == null || v.Type != JSONValueType.Number)
            {
                return defaultValue;
            }
            // The cast drops the fraction toward zero, so 3.7 reads as 3 and -3.7 as -3.
            return (int)v.Number;
        }

        static public string StringField(JSONObject json, string key, string defaultValue)
        {
            JSONValue v = json.GetValue(key);
            if (v == null || v.Type != JSONValueType.String)
            {
                return defaultValue;
            }
            return v.Str;
        }

        static public double DoubleField(JSONObject json, string key, double defaultValue)
        {
            JSONValue v = json.GetValue(key);
            if (v == null || v.Type != JSONValueType.Number)
            {
                return defaultValue;
            }
            return v.Number;
        }

        static public long LongField(JSONObject json, string key, long defaultValue)
        {
            JSONValue v = json.GetValue(key);
            if (v == null || v.Type != JSONValueType.Number)
            {
                return defaultValue;
            }
            return (long)v.Number;
        }

        static public bool BoolField(JSONObject json, string key, bool defaultValue)
        {
            JSONValue v = json.GetValue(key);
            // Only a JSON boolean counts; the string "true" or the number 1 returns the default.
            if (v == null || v.Type != JSONValueType.Boolean)
            {
                return defaultValue;
            }
            return v.Boolean;
        }
    }
}
