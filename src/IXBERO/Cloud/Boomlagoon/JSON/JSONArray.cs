/*
 * Holds an ordered list of JSON values that callers can add to, index, remove from and enumerate,
 * and writes it back out as bracketed, comma-separated text. Parse wraps the input text inside an
 * object under a fixed key, hands it to JSONObject.Parse, and copies the items it finds there into
 * a new array. The copy constructor and the + operator both build new arrays and never change
 * their inputs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Boomlagoon.JSON;

namespace IXBERO.Cloud.Boomlagoon.JSON
{
    public class JSONArray : IEnumerable<JSONValue>
    {

        readonly List<JSONValue> values = new List<JSONValue>();


        public JSONArray()
        {
            // Default constructor
        }

        /// <summary>
        /// Rebuilds the list by putting a new JSONValue made from each source item into it.
        /// </summary>
        public JSONArray(JSONArray array)
        {
            this.values = new List<JSONValue>();

            foreach (var item in array.values)
            {
                this.values.Add(new JSONValue(item));
            }
        }

        public void Add(JSONValue value)
        {
            values.Add(value);
        }

        public JSONValue this[int index]
        {
            get { return values[index]; }
            set { values[index] = value; }
        }

        public int Length
        {
            get { return values.Count; }
        }

        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.Append('[');

            foreach (var value in values)
            {
                sb.Append(value.ToString());
                sb.Append(',');
            }

            // Each value was followed by a comma, so the last one is dropped: values 1 and 2 give
            // "[1,2," and then "[1,2]"; an empty array gives "[]".
            if (values.Count > 0)
            {
                // Remove last ','
                sb.Remove(sb.Length - 1, 1);
            }

            sb.Append(']');

            return sb.ToString();
        }

        #region Implementation of IEnumerable

        public IEnumerator<JSONValue> GetEnumerator()
        {
            return values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return values.GetEnumerator();
        }

        #endregion

        #region Class methods

        public static JSONArray Parse(string jsonString)
        {
            // The JSONObject parser is reused for a top-level array by nesting it: "[1,2]" becomes
            // { "array" :[1,2]}. If parsing fails, the result is null.
            JSONObject jsonObject = JSONObject.Parse("{ \"array\" :" + jsonString + "}");
            if (jsonObject == null)
            {
                return null;
            }

            JSONArray array = new JSONArray();
            foreach (var item in jsonObject.GetValue("array").Array)
            {
                array.Add(item);
            }
            return array;
        }

        #endregion


        // Removes all entries from the array
        public void Clear()
        {
            values.Clear();
        }


        // Removes the value at the specified position
        public void Remove(int index)
        {
            // An out-of-range index only logs an error and leaves the array as it was; no
            // exception is thrown.
            if ((index >= 0) && (index < values.Count))
            {
                values.RemoveAt(index);
            }
            else
            {
                JSONLogger.Error(string.Format("index out of range: {0} (Expected 0 <= index < {1})", index, values.Count));
            }
        }

        public static JSONArray operator +(JSONArray lhs, JSONArray rhs)
        {
            // Items from lhs go in through the copy constructor, while items from rhs are added as
            // the same objects.
            var array = new JSONArray(lhs);

            foreach (var item in rhs.values)
            {
                array.Add(item);
            }

            return array;
        }

    }

}
