using Newtonsoft.Json;
using UnityEngine;
using System.IO;
using Elrenex.Core.Models.Project;
using Elrenex.Core.Json.Converter;

namespace _App.Core.Component
{
    /// <summary>
    /// 测试序列化项目对象
    /// </summary>
    public class TestSerializeProject : MonoBehaviour
    {
        // Start is called before the first frame update
        void Start()
        {

            // Reads the file from the process working directory, which in the Unity editor is the
            // project root; a missing file throws here.
            var json = File.ReadAllText("TestSerializeProject.json");

            // Uses the shared settings so that "$type" names on components are resolved through
            // the checked binder.
            var layoutModel = JsonConvert.DeserializeObject<VrSceneLayoutModel>(json, AppJsonSerializerSettings.Default);

            Debug.Log(json);
        }
    }
}
