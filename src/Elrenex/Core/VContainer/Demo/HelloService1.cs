/*
 * Writes a fixed greeting to the Unity console whenever SayHello is called.
 */
using UnityEngine;

namespace Elrenex.Core.VContainer.Demo
{
    public class HelloService1
    {
        public void SayHello()
        {
            Debug.Log("Hello World 1!");
        }
    }
}
