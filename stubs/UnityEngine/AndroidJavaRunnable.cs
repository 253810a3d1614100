// Stand-in for UnityEngine.AndroidJavaRunnable (Unity engine): code passed to Java to run.
namespace UnityEngine
{
    public delegate void AndroidJavaRunnable();
}
