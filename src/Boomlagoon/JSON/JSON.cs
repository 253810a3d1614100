using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace Boomlagoon.JSON
{
    /// <summary>
    /// Sends parser messages to the Unity console.
    /// </summary>
    static class JSONLogger
    {
        public static void Log(String str)
        {
            UnityEngine.Debug.Log(str);
        }

        public static void Error(String str)
        {
            UnityEngine.Debug.LogError(str);
        }
    }

    /// <summary>
    /// JSONArray is a class that abstracts away a generic JSON array and all its corresponding methods.
    /// </summary>
    /// <remarks>
    /// The class implements <see cref="System.Collections.Generic.IEnumerable&lt;JSONValue&gt;" /> to simulate the way a C# array works.
    /// </remarks>
    public class JSONArray : IEnumerable<JSONValue>
    {
        private readonly List<JSONValue> values = new List<JSONValue>();

        /// <summary>
        /// Constructs an empty JSONArray instance.
        /// </summary>
        public JSONArray() { }

        /// <summary>
        /// Constructs a new JSONArray instance as a copy of an existing one.
        /// <para>
        /// Changes to the input array will not affect the new one.
        /// </para>
        /// </summary>
        /// <param name="array">The JSONArray array to copy</param>
        public JSONArray(JSONArray array)
        {
            values = new List<JSONValue>();

            // Each element goes through the JSONValue copy constructor, not just a new list, so
            // edits to elements also stay separate.
            foreach (JSONValue value in array.values)
            {
                values.Add(new JSONValue(value));
            }
        }

        /// <summary>
        /// Adds a new JSONValue to the array.
        /// </summary>
        /// <param name="value">JSONValue to be appended to the array.</param>
        public void Add(JSONValue value)
        {
            values.Add(value);
        }

        /// <summary>
        /// Indexes the contents of the array.
        /// </summary>
        /// <param name="index">The index to be retreived.</param>
        /// <returns>The JSONValue retreived from the requested index.</returns>
        public JSONValue this[int index]
        {
            get
            {
                // An out-of-range index throws here, while Remove only logs it.
                return values[index];
            }
            set
            {
                values[index] = value;
            }
        }

        /// <summary>
        /// Gets the underlying list's length.
        /// </summary>
        public int Length
        {
            get
            {
                return values.Count;
            }
        }

        /// <summary>
        /// Renders the JSONArray as a String.
        /// </summary>
        /// <returns>The raw JSON representation of the array.</returns>
        public override string ToString()
        {
            StringBuilder arrayString = new StringBuilder();

            arrayString.Append('[');

            // Fill arrayString with the values of the array, separated by commas
            foreach (JSONValue value in values)
            {
                arrayString.Append(value.ToString());
                arrayString.Append(',');
            }

            // Remove the last comma if the list is non-empty
            if (values.Count > 0)
                arrayString.Remove(arrayString.Length - 1, 1);

            arrayString.Append(']');

            return arrayString.ToString();
        }

        /// <summary>
        /// Gets the underlying List's enumerator.
        /// </summary>
        /// <returns>The List enumerator.</returns>
        public IEnumerator<JSONValue> GetEnumerator()
        {
            return values.GetEnumerator();
        }

        /// <summary>
        /// Gets the underlying List's enumerator as an IEnumerator interface instance.
        /// </summary>
        /// <returns>An IEnumerator instance of the List enumerator.</returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return ((IEnumerable<JSONValue>)values).GetEnumerator();
        }

        /// <summary>
        /// Reuses the object parser by wrapping the text as a field value: "[1,2]" becomes
        /// {"array":[1,2]}. Returns null when the object parse returns null.
        /// </summary>
        public static JSONArray Parse(string jsonString)
        {
            JSONObject result = JSONObject.Parse("{ \"array\" :" + jsonString + "}");
            return result == null ? null : result.GetValue("array").Array;
        }

        public void Clear()
        {
            values.Clear();
        }

        /// <summary>
        /// An index outside 0..Length-1 is logged and leaves the array unchanged instead of
        /// throwing.
        /// </summary>
        public void Remove(int index)
        {
            if (index >= 0 && index < values.Count)
            {
                values.RemoveAt(index);
            }
            else
            {
                JSONLogger.Error(
                    String.Format("index out of range: {0} (Expected 0 <= index < {1})", index, values.Count)
                );
            }
        }

        /// <summary>
        /// Neither operand is modified. The lhs elements are copied, but the rhs elements are added
        /// as the same objects, so later changes to them show in the result.
        /// </summary>
        public static JSONArray operator +(JSONArray lhs, JSONArray rhs)
        {
            JSONArray result = new JSONArray(lhs);

            foreach (JSONValue key in rhs.values)
                result.Add(key);

            return result;
        }
    }
}
