using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;
using Elrenex.Core.Json.Converter;
using UnityEngine;

namespace Elrenex.Shared.Datas
{
    /// <summary>
    /// Uses the System.Text.Json converter attribute, so it only applies when this type goes
    /// through System.Text.Json, not Newtonsoft.
    /// </summary>
    [Serializable]
    [JsonConverter(typeof(Elrenex.Features.Client.StageLight.Vector3Converter))]
    public class MusicLayoutData
    {
        public PanelTransformData panelTransform;
        /// <summary>
        /// Starts empty so a layout with no tracks still serializes as an empty list.
        /// </summary>
        public List<TracksData> musicData = new();
    }

    [Serializable]
    public class PanelTransformData
    {
        /// <summary>
        /// Unity Vector3 fields need a converter for JSON, because their computed properties can
        /// otherwise loop during serialization.
        /// </summary>
        public Vector3 position;
        public Vector3 rotation;
        public Vector3 scale;
    }

    [Serializable]
    public class TracksData
    {
        public string songId;
        public string songName;
        public string artistName;
        public string fileName;
        public string genreName;
        public ResourceData resource;
    }
}
