/*
 * Runs an action after a delay through a coroutine on a given MonoBehaviour, and rounds floats to
 * a set number of digits.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Elrenex.Shared.Utils
{
    public class TaskUtil
    {
        public static Coroutine Delay(MonoBehaviour mon, Action action, float time)
        {
            // The coroutine is tied to mon, so destroying mon before the delay ends skips the
            // action.
            return mon.StartCoroutine(IEDelay(time, action));
        }

        public static IEnumerator IEDelay(float time, Action action)
        {
            yield return new WaitForSeconds(time);
            action?.Invoke();
            yield break;
        }
        
        /// <summary>
        /// 부동소수점 계산 실수 제거
        /// </summary>
        /// <param name="value"></param>
        /// <param name="digits"></param>
        /// <returns></returns>
        public static float Round(float value, int digits)
        {
            // For Round(1.23456, 2), mult is 100 and 123.456 rounds to 123, giving 1.23.
            float mult = Mathf.Pow(10.0f, (float)digits);
            return Mathf.Round(value * mult) / mult;
        }
    }
}
