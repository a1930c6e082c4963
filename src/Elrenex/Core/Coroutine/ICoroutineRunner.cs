/*
 * Defines a contract that starts a Unity coroutine from an enumerator and returns its handle.
 */
namespace Elrenex.Core.Coroutine {
    using System.Collections;

    public interface ICoroutineRunner
    {
        UnityEngine.Coroutine StartCoroutine(IEnumerator routine);
    }
}
