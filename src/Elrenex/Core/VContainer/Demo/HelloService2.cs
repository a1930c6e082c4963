/*
 * Logs a second fixed greeting, so its output differs from HelloService1's.
 */
using UnityEngine;

namespace Elrenex.Core.VContainer.Demo
{
    public class HelloService2
    {
        public void SayHello()
        {
            Debug.Log("Hello World 2!");
        }
    }
}
