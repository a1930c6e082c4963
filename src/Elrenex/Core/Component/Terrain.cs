/*
 * Adds no settings of its own beyond StandardComponent's message handlers.
 */
using System.Runtime.Serialization;
using UnityEngine;

namespace Elrenex.Core.Component
{
    [DataContract()]
    public class Terrain : StandardComponent
    {
    }
}
