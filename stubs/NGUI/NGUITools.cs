// Stand-in for NGUI's NGUITools (NGUI UI toolkit): adding a child from a prefab and (de)activating objects.
using UnityEngine;

public static class NGUITools
{
    /// <summary>Clones <paramref name="prefab"/> under <paramref name="parent"/> at local position zero and scale one.</summary>
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject child = UnityEngine.Object.Instantiate(prefab);
        Transform t = child.transform;
        t.parent = parent.transform;
        t.localPosition = Vector3.zero;
        t.localScale = Vector3.one;
        return child;
    }

    public static void SetActive(GameObject go, bool state)
    {
        go.SetActive(state);
    }
}
