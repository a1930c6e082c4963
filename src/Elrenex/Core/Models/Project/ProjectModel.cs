/*
 * Root project data: entity and group trees, media lists, scenes and metadata. It reads JSON with
 * the app settings and can produce a flat VR layout model that shares its media and scene lists.
 */
using Elrenex.Core.Json.Converter;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Elrenex.Core.Models.Project
{
    [Serializable]
    public class ProjectModel
    {
        /// <summary>
        /// 项目内部的场景对象列表
        /// </summary>
        public List<Entity> entities { set; get; } = new List<Entity>();

        /// <summary>
        /// 组对象列表
        /// </summary>
        public List<Entity> groups { set; get; } = new List<Entity>();

        /// <summary>
        /// 背景音乐列表
        /// </summary>
        public List<Sound> musics { set; get; } = new List<Sound>();

        /// <summary>
        /// 视频列表
        /// </summary>
        public List<Video> videos { set; get; } = new List<Video>();

        /// <summary>
        /// 天空盒列表
        /// </summary>
        public List<Skybox> skyboxes { set; get; } = new List<Skybox>();

        /// <summary>
        /// 场景列表
        /// </summary>
        public List<Environment> environments { set; get; } = new List<Environment>();

        /// <summary>
        /// 项目ID
        /// </summary>
        public string ProjectId { set; get; }

        /// <summary>
        /// 更新时间
        /// </summary>
        public long UpdatedAt { set; get; }

        /// <summary>
        /// Uses AppJsonSerializerSettings, so "$type" names are checked and the custom converters
        /// apply. The JSON text "null" gives null.
        /// </summary>
        public static ProjectModel FromJson(string json)
        {
            return JsonConvert.DeserializeObject(json,  typeof(ProjectModel),AppJsonSerializerSettings.Default) as ProjectModel;

        }

        

        public string  ToJson()
        {
            // Passes only Formatting.Indented, so the app's naming strategy, converters and
            // "$type" handling are not applied when writing.
            return JsonConvert.SerializeObject(this,  Formatting.Indented);
        }
        /// <summary>
        /// 压平列表（去掉子结构，全部放在第一层列表里）
        /// </summary>
        /// <param name="sceneObjects"></param>
        /// <param name="output"></param>
        public void Flatten(List<Entity> sceneObjects,   ref List<Entity> output)
        {
            // Each entity is cloned first, so clearing children touches only the copy's list.
            // Components and child entities are still shared with the original.
            foreach (var sceneObject in sceneObjects)
            {
                var newObj = sceneObject.Clone();

                // Children are added before their parent. For A with child B, which has child C,
                // the output becomes [C, B, A], each with an empty children list.
                Flatten(newObj.children,  ref output);
                newObj.children.Clear();
                // output is only appended to, so any existing contents are kept.
                output.Add(newObj);
            }
        }


        public VrSceneLayoutModel GetVrSceneLayoutModel(string catalog, string androidCatalog)
        {
            // The environments, musics, videos and skyboxes lists are the project's own instances,
            // so changes made through the result change the project too.
            var result = new VrSceneLayoutModel
            {
                storePrefabsDomain = "https://res.vrstore.example/addressables/",
                layoutPrefabName = catalog, layoutPrefabNameForAndroid = androidCatalog,
                entities = new List<Entity>(),
                environments = environments,
                musics = musics,
                videos = videos,
                skyboxes = skyboxes
            };


            var entitiesFlatten = new List<Entity>();

            // Only entities are flattened; the groups list is not passed to the result.
            Flatten(entities,  ref entitiesFlatten);

            result.entities =  entitiesFlatten;
            return result;
        }

    }

}
