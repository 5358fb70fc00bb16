/*
 * Runs an action after a delay in seconds, on a coroutine started by the given MonoBehaviour, and
 * lets the scheduled action be cancelled before it fires.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using System.Collections;

namespace UnityEngine
{
    public static class MonoBehaviorExtensions
    {
        /// <summary>
        /// Shared by every caller, and each DependAction call overwrites it, so StopAction cancels
        /// only the most recently scheduled action.
        /// </summary>
        static IEnumerator currentEnumerator;

        public static void DependAction(this MonoBehaviour a, float delay, Action action)
        {
            currentEnumerator = IE_DependAction(delay, action);
            a.StartCoroutine(currentEnumerator);
        }

        public static void StopAction(this MonoBehaviour a)
        {
            a.StopCoroutine(currentEnumerator);
        }

        static IEnumerator IE_DependAction(float delay, Action action)
        {
            yield return new WaitForSeconds(delay);

            action();
        }
    }
}
