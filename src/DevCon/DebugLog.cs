using UnityEngine;

namespace DevCon
{
    /// <summary>
    /// Structure used to save debug logs, and reuse for logging
    /// </summary>
    public struct DebugLog
    {
        /// <summary>
        /// As a struct, each stored or passed entry is a copy. Changing a field on a copy leaves
        /// the original unchanged.
        /// </summary>
        public string Description;
        public string StackTrace;
        /// <summary>
        /// Unity's severity for the entry, such as Error, Warning or Exception.
        /// </summary>
        public LogType Type;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="description">Description</param>
        /// <param name="stackTrace">Stack trace</param>
        /// <param name="type">Type of log</param>
        public DebugLog(string description, string stackTrace, LogType type)
        {
            Description = description;
            StackTrace = stackTrace;
            Type = type;
        }
    }

}
