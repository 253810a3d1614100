// Stand-in for UnityEngine.KeyCode (Unity engine): the keys the scripts ask about.
namespace UnityEngine
{
    /// <summary>Keyboard keys. Escape is also the Android back key.</summary>
    public enum KeyCode
    {
        Escape = 27
    }
}
