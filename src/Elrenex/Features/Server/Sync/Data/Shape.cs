/*
 * A serializable shape descriptor made of a type name and a float scale.
 */
using System;

namespace Elrenex.Features.Server.Sync.Data
{
    [Serializable]
    public class Shape
    {
        public string shapeType;
        public float scale;
    }
}
