using System;
using System.Collections;
using UnityEngine;

namespace CIG.Extensions
{
    public static class MonoBehaviourExtensions
    {
        /// <summary>
        /// Runs action one frame later, through a coroutine on behaviour.
        /// </summary>
        public static void InvokeNextFrame(this MonoBehaviour behaviour, Action action)
        {
            behaviour.StartCoroutine(NextFrame(action));
        }

        private static IEnumerator NextFrame(Action action)
        {
            yield return null;
            action();
        }
    }
}
