// Stand-in for UnityEngine.AndroidJavaObject (Unity engine): there is no Java VM here, so every use throws, as on a desktop player; only the consent plugin's class (stubs/AndroidPlugins) answers its static calls.
using System;

namespace UnityEngine
{
    /// <summary>
    /// A handle to a Java object. No Java VM runs on this platform: creating one throws, so the
    /// scripts' own catch blocks run; a handle to the consent plugin's class is the exception.
    /// </summary>
    public class AndroidJavaObject : IDisposable
    {
        internal AndroidJavaObject(string kind, string className = null)
        {
            if (className != AndroidPlugins.ConsentPlugin.ClassName)
            {
                throw NoJavaVm(kind);
            }
        }

        public void Call(string methodName, params object[] args)
        {
            throw NoJavaVm(GetType().Name);
        }

        public void CallStatic(string methodName, params object[] args)
        {
            AndroidPlugins.ConsentPlugin.Call(methodName, args);
        }

        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
        {
            return (ReturnType)AndroidPlugins.ConsentPlugin.Call(methodName, args);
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
