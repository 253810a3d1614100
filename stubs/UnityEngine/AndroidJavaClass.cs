// Stand-in for UnityEngine.AndroidJavaClass (Unity engine): no Java VM here, so the constructor throws, but for the device plugin that has a stand-in (the consent plugin).
namespace UnityEngine
{
    /// <summary>A handle to a Java class; constructing one throws (see <see cref="AndroidJavaObject"/>).</summary>
    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className)
            : base(nameof(AndroidJavaClass), className)
        {
        }
    }
}
