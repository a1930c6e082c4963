/*
 * A component that logs a greeting on Awake through a HelloService1 injected from LifetimeScope1.
 */
using UnityEngine;
using Elrenex.Core.Ioc;
using VContainer;

namespace Elrenex.Core.VContainer.Demo
{
    [Injectable(typeof(LifetimeScope1))]
    public class MyObjectController : MonoBehaviour
    {
        [Inject] private HelloService1 HelloService1;
        
        private void Awake()
        {
            // Relies on the field having been injected before Awake runs, because a null field
            // throws here.
            HelloService1.SayHello();
        }
    }
}
