/*
 * A serializable generic subclass of UnityEvent<T> that adds no members.
 */
using System;
using UnityEngine.Events;

namespace Elrenex.Features.Server.Sync.Data
{
    [Serializable]
    public class UnityEventOfType<T> : UnityEvent<T>
    {
    }
}
