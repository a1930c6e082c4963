/*
 * Tests for the shared data classes. They read a room layout, an environment and template data
 * from JSON, and exercise the stage-light runtime data's merge, clone and reference resolution.
 * They also check the notification list's upserts and read flags, and the pose and scale getters
 * of NetworkTransformData.
 */
using System.Collections.Generic;
using System.Linq;
using Elrenex._App.Shared.Datas.Notification;
using Elrenex.Shared.Datas;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Elrenex.Tests.Core
{
    public class SharedDataTests
    {
        [Fact]
        public void Room_layout_json_reads_environments_entities_and_spawn_points()
        {
            // The environment's stage-light data holds a layout object inline, and its timeline as
            // the id "t1", with the timeline itself stored under that key in the same object.
            const string json = @"{ ""spawnpoints"": [ { ""x"": 1, ""y"": 0, ""z"": 2 } ],
              ""entities"": [ { ""id"": ""e1"", ""name"": ""bar"", ""resource"": { ""type"": ""prefab"", ""key"": ""k1"", ""version"": ""local"" },
                               ""components"": [ { ""isOn"": true } ] } ],
              ""environments"": [ { ""id"": ""env1"", ""isDefault"": true,
                                   ""stageLightSystemRuntimeData"": { ""layout"": { ""layers"": [] }, ""timeline"": ""t1"", ""t1"": { ""cues"": [] } } } ] }";

            var room = new RoomLayoutData().FromJson(json);
            var scene = room.Entities[0].ToSceneObject();
            // The environment is read on its own from the first "environments" entry, separately
            // from the room.
            var stage = new EnvironmentData().FromJson(JObject.Parse(json)["environments"][0].ToString()).stageLightSystemRuntimeData;

            Assert.Equal(new Vector3(1, 0, 2), room.Spawnpoints[0]);
            Assert.True(room.Environments[0].IsDefault);
            // The resource's key, type and version are compared as a single tuple.
            Assert.Equal(("k1", "prefab", "local"), (scene.resource.key, scene.resource.type, scene.resource.version));
            Assert.True((bool)scene.components[0]["isOn"]);
            Assert.True(stage.TryGetLayoutJson(out var layout, out _));
            // The layout comes back as compact JSON with "version":3 added. The timeline below
            // gets "version":1 and also reports its id "t1".
            Assert.Equal(@"{""layers"":[],""version"":3}", layout);
            Assert.True(stage.TryGetTimelineJson(out var timeline, out var timelineId));
            Assert.Equal((@"{""cues"":[],""version"":1}", "t1"), (timeline, timelineId));
            // TemplateData reads "id" from snake_case JSON; "limit_user" is present in the text
            // but not checked.
            Assert.Equal("w1", new TemplateData().FromJson(@"{ ""id"": ""w1"", ""limit_user"": 8 }").id);
        }

        [Fact]
        public void Stage_light_data_merges_clones_and_resolves_references()
        {
            var empty = new StageLightSystemRuntimeData();
            var source = new StageLightSystemRuntimeData();
            // The layout is a bare string and the timeline a nested array holding a string. Both
            // are references that CreateResolvedCopy later looks up in its dictionary.
            source.SetLayoutToken(new JValue("intro"));
            source.SetTimelineToken(new JArray(new JArray("show")));

            // Merging into empty data takes over the source's tokens. HasAnyData is then true, and
            // NotSame below shows the layout token is a separate instance from the source's.
            empty.Merge(source);
            // The layout reference "intro" is only present under the key "intro.json", and the
            // expected result shows it is found there. The timeline "show" maps to a string that
            // holds JSON text.
            var resolved = empty.Clone().CreateResolvedCopy(new Dictionary<string, JToken>
            {
                ["intro.json"] = JObject.Parse(@"{ ""version"": 2 }"),
                ["show"] = new JValue(@"{""cues"":[1]}"),
            });

            Assert.True(StageLightSystemRuntimeData.HasAnyData(empty));
            Assert.NotSame(source.StageLightLayout, empty.StageLightLayout);
            Assert.True(resolved.TryGetLayoutJson(out var layout, out var layoutId));
            // The resolved layout keeps its own version 2 instead of getting 3, and the reference
            // "intro" is reported as the layout id.
            Assert.Equal((@"{""version"":2}", "intro"), (layout, layoutId));
            Assert.True(resolved.TryGetTimelineJson(out var timeline, out _));
            // The timeline text is returned as stored, with no version added, unlike the inline
            // timeline in the first test.
            Assert.Equal(@"{""cues"":[1]}", timeline);

            // a stored layout whose own id is the key it is stored under resolves to itself, once
            var selfNamed = new StageLightSystemRuntimeData();
            selfNamed.SetLayoutToken(new JValue("stage"));
            // The key "stage" maps to a layout whose own id is also "stage". The expected output
            // is that object once, with "version":3 appended.
            var stored = selfNamed.CreateResolvedCopy(new Dictionary<string, JToken> { ["stage"] = JObject.Parse(@"{ ""id"": ""stage"", ""layers"": [] }") });
            Assert.True(stored.TryGetLayoutJson(out var storedLayout, out _));
            Assert.Equal(@"{""id"":""stage"",""layers"":[],""version"":3}", storedLayout);
        }

        [Fact]
        public void Notification_list_upserts_newest_first_and_tracks_reads()
        {
            var list = new NotificationListData();
            list.UpdateNotificationData(new NotificationData { notificationId = "a" });
            list.UpdateNotificationData(new NotificationData { notificationId = "b" });
            // The second update for "a" replaces the earlier entry and marks it read.
            list.UpdateNotificationData(new NotificationData { notificationId = "a", isRead = true });
            list.ReadNotification("b");
            // Passing false marks "a" unread again. After "b" is removed, "a" is the only unread
            // notification.
            list.ReadNotification("a", false);
            list.RemoveNotificationData("b");

            Assert.Equal(new[] { "a" }, list.GetUnReadNotifications().Select(n => n.notificationId));
            list.ReadAllNotifications();
            Assert.Empty(list.GetUnReadNotifications());
        }

        [Fact]
        public void Network_transform_gives_back_its_pose_and_scale()
        {
            var rotation = Quaternion.Euler(0, 90, 0);
            var data = new NetworkTransformData(new Vector3(1, 2, 3), rotation, new Vector3(2, 2, 2));

            // The expected pose uses the same position and rotation passed to the constructor.
            Assert.Equal(new Pose(new Vector3(1, 2, 3), rotation), data.GetPoseData());
            Assert.Equal(new Vector3(2, 2, 2), data.GetScaleData());
        }
    }
}
