/*
 * Holds a layout URL string for a world.
 */
using UnityEngine;
 

namespace Elrenex.Core.Models
{
    public class World
    {
        public string LayoutUrl;
    }
}
