using System.Collections.Generic;
using CIGEnums;
using UnityEngine;

namespace LanvoRix
{
    /// <summary>
    /// The icons of one building, by key. Only the icon with the highest priority is shown (the
    /// latest set among equals), as a child object made from its prefab; a click on it calls the
    /// icon's click action.
    /// </summary>
    public class GridTileIcon : MonoBehaviour
    {
        private class Entry
        {
            public string key;
            public BuildingIcon icon;
            public GameObject prefab;
            public int priority;
            public Clickable.ClickAction onClick;
        }

        private readonly List<Entry> _entries = new List<Entry>();
        private Entry _shownEntry;
        private GameObject _shownObject;

        /// <summary>
        /// The building's icon holder, added on first use.
        /// </summary>
        public static GridTileIcon Instance(Component building)
        {
            GridTileIcon icons = building.GetComponent<GridTileIcon>();
            if (icons == null)
            {
                icons = building.gameObject.AddComponent<GridTileIcon>();
            }
            return icons;
        }

        /// <summary>
        /// Sets or replaces the icon under key.
        /// </summary>
        public void SetIcon(string key, BuildingIcon icon, GameObject prefab, int priority = 0, Clickable.ClickAction onClick = null)
        {
            _entries.RemoveAll(e => e.key == key);
            _entries.Add(new Entry { key = key, icon = icon, prefab = prefab, priority = priority, onClick = onClick });
            UpdateShownIcon();
        }

        public void RemoveIcon(string key)
        {
            if (_entries.RemoveAll(e => e.key == key) > 0)
            {
                UpdateShownIcon();
            }
        }

        private void UpdateShownIcon()
        {
            Entry top = null;
            foreach (Entry entry in _entries)
            {
                if (top == null || entry.priority >= top.priority)
                {
                    top = entry;
                }
            }
            if (top == _shownEntry)
            {
                return;
            }
            if (_shownObject != null)
            {
                Destroy(_shownObject);
            }
            _shownEntry = top;
            _shownObject = null;
            if (top != null && top.prefab != null)
            {
                _shownObject = Instantiate(top.prefab);
                _shownObject.transform.parent = transform;
                _shownObject.transform.localPosition = top.prefab.transform.localPosition;
                if (top.onClick != null)
                {
                    Clickable.Instance(_shownObject).OnClickEvent += top.onClick;
                }
            }
        }
    }
}
