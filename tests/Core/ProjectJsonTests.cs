/*
 * Tests for JSON reading and writing of project and scene-layout models, built around the shared
 * Layout document. They cover typed components chosen through "$type", a round trip through
 * AppJsonSerializerSettings.Default, the refusal of types outside the layout set and the
 * flattening of the entity tree. They also cover the property map of a component, and the
 * TestSerializeProject behaviour reading a file from the working directory.
 */
using System;
using System.IO;
using System.Linq;
using _App.Core.Component;
using Elrenex.Core.Common.Utils;
using Elrenex.Core.Component;
using Elrenex.Core.Json.Converter;
using Elrenex.Core.Models.Project;
using Newtonsoft.Json;
using UnityEngine;
using UnityStandIn;
using Xunit;
using Sound = Elrenex.Core.Component.Sound;
using Transform = Elrenex.Core.Component.Transform;
using Vector3 = UnityEngine.Vector3;

namespace Elrenex.Tests.Core
{
    public class ProjectJsonTests
    {
        /// <summary>
        /// One entity "e1" with one child "e2" and two components. The first is a Sound (c1) with
        /// one resource, one inbound record and one outbound record aimed at c2. The second is a
        /// Transform (c2). Component types are given as assembly-qualified names under "$type", and
        /// the refusal test swaps one of these strings.
        /// </summary>
        internal const string Layout = @"{
  ""layoutPrefabName"": ""cat"",
  ""entities"": [ { ""id"": ""e1"", ""name"": ""speaker"", ""children"": [ { ""id"": ""e2"", ""parentId"": ""e1"" } ],
    ""components"": [
      { ""$type"": ""Elrenex.Core.Component.Sound, Elrenex.Core"", ""id"": ""c1"", ""isOn"": true, ""volume"": 5,
        ""resources"": [ { ""resourceId"": ""r1"", ""isDefault"": true } ],
        ""inboundMessageHandler"": { ""records"": [ { ""handler"": ""OnTriggerStart"", ""messages"": [ ""play"" ] } ] },
        ""outboundMessageHandler"": { ""records"": [ { ""sendTrigger"": ""OnEventStart"", ""messages"": [ { ""message"": ""go"", ""targetComponentId"": ""c2"" } ] } ] } },
      { ""$type"": ""Elrenex.Core.Component.Transform, Elrenex.Core"", ""id"": ""c2"",
        ""position"": { ""x"": 1, ""y"": 2, ""z"": 3 }, ""rotation"": { ""x"": 0, ""y"": 90, ""z"": 0 }, ""scale"": { ""x"": 1, ""y"": 1, ""z"": 1 } } ] } ]
}";

        [Fact]
        public void FromJson_reads_typed_components_and_links_records_to_their_handler()
        {
            var model = VrSceneLayoutModel.FromJson(Layout);

            var sound = model.entities[0].GetComponent<Sound>();
            Assert.True(sound.isOn);
            Assert.Equal("r1", sound.resources[0].resourceId);
            // Each inbound record's Target is expected to be the very handler instance that
            // contains it, so reading restores the back link instead of leaving it unset.
            Assert.Same(sound.InboundMessageHandler, sound.InboundMessageHandler.Records[0].Target);
            Assert.Equal("c2", sound.OutboundMessageHandler.Records[0].Messages[0].targetComponentId);
            Assert.Equal(new Vector3(1, 2, 3), model.entities[0].GetComponent<Transform>().position);
            // Read as a ProjectModel, the same text keeps children nested under their parent, each
            // with its parentId.
            Assert.Equal("e1", ProjectModel.FromJson(Layout).entities[0].children[0].parentId);
        }

        [Fact]
        public void Component_ids_survive_a_round_trip_through_the_shared_settings()
        {
            var model = VrSceneLayoutModel.FromJson(Layout);
            // Writing uses the same shared settings that reading expects. The ids c1 and c2 are
            // then expected back in their original order.
            var json = JsonConvert.SerializeObject(model, AppJsonSerializerSettings.Default);
            var again = VrSceneLayoutModel.FromJson(json);

            Assert.Equal(new[] { "c1", "c2" }, again.entities[0].components.Select(c => c.Id));
            // ToJson uses default settings: declared names, and (as under Unity) a Vector3 loops on
            // its normalized property, so only the Sound is kept here.
            model.entities[0].components.RemoveAt(1);
            Assert.Contains("\"IsGroup\"", model.ToJson());
        }

        [Fact]
        public void A_type_name_outside_the_layout_types_is_refused()
        {
            // Only the Sound's type name is replaced, with a type outside the layout types; the
            // rest of the document is unchanged.
            var json = Layout.Replace("Elrenex.Core.Component.Sound, Elrenex.Core", "System.IO.FileInfo, System.Private.CoreLib");

            // The refusal arrives wrapped in a JsonSerializationException. Its message is on the
            // inner exception, so the check reads InnerException through ?. and a null inner
            // exception simply fails the Contains.
            var error = Assert.Throws<JsonSerializationException>(() => VrSceneLayoutModel.FromJson(json));
            Assert.Contains("not allowed in layout data", error.InnerException?.Message);
        }

        [Fact]
        public void GetVrSceneLayoutModel_puts_every_entity_once_at_the_top()
        {
            var project = ProjectModel.FromJson(Layout);

            // The two arguments are the layout prefab name and the prefab name for Android.
            var layout = project.GetVrSceneLayoutModel("cat", "catAndroid");

            // The expected order e2 then e1 puts the child ahead of its parent, and every entity
            // ends up at the top level with an empty children list.
            Assert.Equal(new[] { "e2", "e1" }, layout.entities.Select(e => e.id));
            Assert.All(layout.entities, e => Assert.Empty(e.children));
            // The project's own tree still has e1 holding its one child, so building the layout
            // leaves the source tree as it was.
            Assert.Single(project.entities[0].children);
            Assert.Equal("catAndroid", layout.layoutPrefabNameForAndroid);
        }

        [Fact]
        public void GetPropMap_lists_the_members_declared_on_the_component()
        {
            var map = AppComponentUtils.GetPropMap(new Sound { volume = 3 });

            // The keys start with "@type" and then list the Sound's members in declaration order,
            // so the order is part of the check. "volume" holds the 3 set on the instance.
            Assert.Equal(new[] { "@type", "isOn", "resources", "volume", "isPlay", "isPublic" }, map.Keys);
            Assert.Equal(3, map["volume"]);
            Assert.Contains(typeof(Sound), Reflection.GetDerivedTypes<IComponent>());
        }

        [Fact]
        public void TestSerializeProject_logs_the_file_in_the_working_directory()
        {
            // A fresh temporary folder holds TestSerializeProject.json with the Layout text. The
            // working directory is switched to that folder because the component looks for the
            // file there.
            var folder = Directory.CreateTempSubdirectory().FullName;
            File.WriteAllText(Path.Combine(folder, "TestSerializeProject.json"), Layout);
            var cwd = Directory.GetCurrentDirectory();
            Directory.SetCurrentDirectory(folder);
            try
            {
                UnityHost.Boot();
                new GameObject("test").AddComponent<TestSerializeProject>();
                // One frame lets the component run and log the file's contents, which must match
                // Layout exactly.
                UnityHost.Frame();
                Assert.Contains(UnityHost.Logs, log => log.Message == Layout);
            }
            finally
            {
                // Restored in finally because the working directory belongs to the whole process;
                // without this, later tests would run inside the temporary folder.
                Directory.SetCurrentDirectory(cwd);
            }
        }
    }
}
