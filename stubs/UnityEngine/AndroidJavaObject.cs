// Stand-in for UnityEngine.AndroidJavaObject (Unity engine): there is no Java VM here, so every use throws, as on a desktop player.
using System;

namespace UnityEngine
{
    /// <summary>
    /// A handle to a Java object. No Java VM runs on this platform: creating one throws, so the
    /// scripts' own catch blocks run.
    /// </summary>
    public class AndroidJavaObject : IDisposable
    {
        internal AndroidJavaObject(string kind)
        {
            throw NoJavaVm(kind);
        }

        public void Call(string methodName, params object[] args)
        {
            throw NoJavaVm(GetType().Name);
        }

        public void CallStatic(string methodName, params object[] args)
        {
            throw NoJavaVm(GetType().Name);
        }

        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
        {
            throw NoJavaVm(GetType().Name);
        }

        public FieldType GetStatic<FieldType>(string fieldName)
        {
            throw NoJavaVm(GetType().Name);
        }

        public void Dispose()
        {
        }

        private static Exception NoJavaVm(string kind)
        {
            return new Exception(kind + ": no Java VM on this platform");
        }
    }
}
