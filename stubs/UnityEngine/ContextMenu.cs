// Stand-in for UnityEngine.ContextMenu (Unity engine): offers a method in the editor's context menu; no effect here.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ContextMenu : Attribute
    {
        public ContextMenu(string itemName)
        {
        }
    }
}
