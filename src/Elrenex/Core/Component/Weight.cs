/*
 * Serializable three-step weight scale: tiny, light or heavy.
 */
using System;

namespace Elrenex.Core.Component
{
    [Serializable]
    public enum Weight
    {
        TINY,
        LIGHT,
        HEAVY
    }
}
