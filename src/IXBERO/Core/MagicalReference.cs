using UnityEngine;

namespace IXBERO.Core
{
    /// <summary>
    /// Finds the scene object of type T on first use and keeps it; looks again once it is gone.
    /// </summary>
    public class MagicalReference<T> where T : Object
    {
        private T _reference;

        /// <summary>
        /// Null while the scene has no T.
        /// </summary>
        public T reference
        {
            get
            {
                if (_reference == null)
                {
                    _reference = Object.FindObjectOfType<T>();
                }
                return _reference;
            }
        }
    }
}
