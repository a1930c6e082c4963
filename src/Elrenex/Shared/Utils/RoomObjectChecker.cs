/*
 * Reports whether any scene object holds a component whose "$type" entry equals the given name.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using Elrenex.Shared.Datas;

namespace Elrenex.Shared.Utils
{
    public class RoomObjectChecker
    {
        public bool HasComponent(List<SceneObject> roomObjects, string componentName)
        {
            // Components without "$type" give null here, so they match only a null name.
            return roomObjects.Any(sceneObject =>
                sceneObject.components.Any(component =>
                    component["$type"]?.ToString() == componentName));
        }

    }
}
