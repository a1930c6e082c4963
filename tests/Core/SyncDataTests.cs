/*
 * Tests that networked sync data types read component JSON through Newtonsoft, and that
 * DefaultCommandTriggerData builds one default command entry per resource. One JSON text is read
 * into three sync types, each taking only the fields it declares.
 */
using Elrenex.Features.Server.Sync.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Elrenex.Tests.Core
{
    public class SyncDataTests
    {
        [Fact]
        public void Component_json_reads_into_networked_state()
        {
            const string json = @"{ ""isOn"": true, ""volume"": 7, ""isPlay"": false, ""isPublic"": true,
                ""resources"": [ { ""resourceId"": ""r1"" } ], ""animationClips"": [ { ""resourceId"": ""a1"" } ] }";

            var sound = JsonConvert.DeserializeObject<SoundComponentSyncData>(json);
            var effect = JsonConvert.DeserializeObject<SoundEffectComponentSyncData>(json);
            var animation = JsonConvert.DeserializeObject<AnimationComponentSyncData>(json);

            Assert.True(sound.isOn);
            // The same volume of 7 is checked as the float 7f here and as the integer 7 for the
            // sound effect type.
            Assert.Equal(7f, sound.volume);
            Assert.True(sound.isPublic);
            Assert.True(effect.isPublic);
            Assert.Equal(7, effect.volume);
            Assert.True(animation.isOn);
            // Without Fusion's weaver the [Networked] arrays have no storage and stay empty.
            Assert.Equal(0, sound.resources.Length);
        }

        [Fact]
        public void Default_commands_come_one_per_resource()
        {
            var raw = JObject.Parse(@"{ ""resources"": [
                { ""resourceId"": ""r1"", ""defaultCommand"": { ""inPlayMessages"": [ ""go"" ] } }, { ""resourceId"": ""r2"" } ] }");

            // The arguments are the raw object, the name of the id field inside each resource and
            // the name of the resources array.
            var data = new DefaultCommandTriggerData(raw, "resourceId", "resources");

            Assert.Equal(new[] { "r1", "r2" }, data.ListDefaultCommandData.ConvertAll(d => d.ResourceName));
            Assert.Equal(new[] { "go" }, data.ListDefaultCommandData[0].InPlayMessages);
            // r2 has no defaultCommand, yet it still gets an entry, and its message lists are
            // empty rather than null.
            Assert.Empty(data.ListDefaultCommandData[1].OutStopMessages);
        }
    }
}
