/*
 * Serializable list of twelve numbered mesh effects; the underlying values start at zero, so
 * ME_EFFECT1 is 0 and ME_EFFECT12 is 11.
 */
using System;

namespace Elrenex.Core.Component
{
    [Serializable]
    public enum MeshEffectType
    {
        ME_EFFECT1,
        ME_EFFECT2,
        ME_EFFECT3,
        ME_EFFECT4,
        ME_EFFECT5,
        ME_EFFECT6,
        ME_EFFECT7,
        ME_EFFECT8,
        ME_EFFECT9,
        ME_EFFECT10,
        ME_EFFECT11,
        ME_EFFECT12
    }
}
