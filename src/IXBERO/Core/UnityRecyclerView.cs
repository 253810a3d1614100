using System;
using System.Collections.Generic;
using UnityEngine;

namespace IXBERO.Core
{
    /// <summary>
    /// A scroll list of rows made from one item prefab. Rows are kept and reused between
    /// Initialize calls; rows beyond the item count are hidden.
    /// </summary>
    public class UnityRecyclerView : MonoBehaviour
    {
        public UIScrollView scrollView;

        public GameObject itemPrefab;

        private readonly List<GameObject> _rows = new List<GameObject>();

        public float ScrollPosition { get; set; }

        /// <summary>
        /// Makes itemCount rows under the scroll view and calls setEntry for each with its index.
        /// </summary>
        public void Initialize(int itemCount, Action<GameObject, int> setEntry)
        {
            GameObject parent = scrollView != null ? scrollView.gameObject : gameObject;

            while (_rows.Count < itemCount)
            {
                _rows.Add(NGUITools.AddChild(parent, itemPrefab));
            }

            for (int i = 0; i < _rows.Count; i++)
            {
                if (i < itemCount)
                {
                    _rows[i].SetActive(true);
                    setEntry(_rows[i], i);
                }
                else
                {
                    _rows[i].SetActive(false);
                }
            }
        }
    }
}
