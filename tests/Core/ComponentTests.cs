/*
 * Unit tests for component behaviour running on UnityHost: ids assigned in Awake, the sequence
 * generator, how the Transform component maps to a GameObject's transform, and the target ids of
 * OutboundMessage. Each test that creates GameObjects calls UnityHost.Boot first, so it starts
 * from a freshly booted host.
 */
using System.Text.RegularExpressions;
using Elrenex._App.Core.Generators;
using Elrenex.Core.Component;
using UnityEngine;
using UnityStandIn;
using Xunit;
using Transform = Elrenex.Core.Component.Transform;

namespace Elrenex.Tests.Core
{
    public class ComponentTests
    {
        [Fact]
        public void Awake_gives_an_empty_id_a_short_id_and_keeps_a_loaded_one()
        {
            UnityHost.Boot();
            var fresh = new GameObject("a").AddComponent<Sound>();
            Sound loaded = null;
            // The id is set after AddComponent, inside the load callback, and the assertion below
            // expects it to still be "c1" once the load has finished.
            UnityHost.Load(() => { loaded = new GameObject("b").AddComponent<Sound>(); loaded.Id = "c1"; });

            // The expected form is the letter c followed by exactly eight ASCII letters or digits,
            // for example "c3fK9aQ2".
            Assert.Matches(new Regex("^c[A-Za-z0-9]{8}$"), fresh.Id);
            Assert.Equal("c1", loaded.Id);
        }

        [Fact]
        public void SequenceGenerator_counts_on_from_the_seed()
        {
            var generator = new SequenceGenerator("A");
            // After SetSeed(5) the next value is the prefix followed by 6. The new generator "B"
            // is never seeded, yet it is expected to give "B7", so the count carries on from the
            // previous call instead of restarting for each instance.
            generator.SetSeed(5);

            Assert.Equal("A6", generator.NextSeq());
            Assert.Equal("B7", new SequenceGenerator("B").NextSeq());
        }

        [Fact]
        public void Transform_reads_signed_angles_and_renders_them_back()
        {
            UnityHost.Boot();
            var go = new GameObject("t");
            go.transform.localPosition = new Vector3(1, 2, 3);
            // The Euler y of 270 is expected back as -90 below, so the component reads angles in
            // the signed range rather than 0 to 360.
            go.transform.localRotation = Quaternion.Euler(0, 270, 0);
            var component = go.AddComponent<Transform>();

            Assert.Equal(-90, component.rotation.y, 3);
            Assert.Equal(new Vector3(1, 2, 3), component.position);

            component.rotation = new Vector3(30, 0, 0);
            component.scale = new Vector3(2, 2, 2);
            // Render takes the component itself as its argument. Afterwards the GameObject's local
            // rotation and scale hold the values set on the component.
            component.Render(component);
            Assert.Equal(30, go.transform.localEulerAngles.x, 3);
            Assert.Equal(new Vector3(2, 2, 2), go.transform.localScale);
        }

        [Fact]
        public void Setting_targetObject_takes_the_object_meta_id_and_the_component_id()
        {
            UnityHost.Boot();
            var go = new GameObject("target");
            go.AddComponent<Meta>().Id = "m1";
            var sound = go.AddComponent<Sound>();
            // Assigning a component as targetObject fills both ids: the object id comes from the
            // Meta on the component's GameObject, and the component id is the component's own Id.
            var message = new OutboundMessage { targetObject = sound };

            Assert.Equal("m1", message.targetObjectId);
            Assert.Equal(sound.Id, message.targetComponentId);

            // Assigning the GameObject itself keeps the Meta id and sets the component id to null.
            message.targetObject = go;
            Assert.Equal("m1", message.targetObjectId);
            Assert.Null(message.targetComponentId);
        }
    }
}
