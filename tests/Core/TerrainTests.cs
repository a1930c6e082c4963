/*
 * A round-trip test for TerrainSerializer. A small terrain is written to a zip in a temporary
 * folder, then read back as a new GameObject through a coroutine runner. Wait drives UnityHost
 * frames until each task finishes.
 */
using System.IO;
using System.Threading.Tasks;
using Elrenex.Core.Coroutine;
using Elrenex.Core.Terrains;
using UnityEngine;
using UnityStandIn;
using Xunit;

namespace Elrenex.Tests.Core
{
    public class TerrainTests
    {
        /// <summary>
        /// An empty MonoBehaviour that supplies the ICoroutineRunner DeserializeAsync needs.
        /// </summary>
        private class Runner : MonoBehaviour, ICoroutineRunner { }

        private static T Wait<T>(Task<T> task)
        {
            // Frames run until the task completes, and the assert fails if RunUntil gives up
            // first. GetResult then returns the value or rethrows the task's exception.
            Assert.True(UnityHost.RunUntil(() => task.IsCompleted));
            return task.GetAwaiter().GetResult();
        }

        [Fact]
        public void A_terrain_written_to_a_zip_comes_back_with_its_heights_layers_and_alpha_maps()
        {
            UnityHost.Boot();
            var folder = Directory.CreateTempSubdirectory().FullName;
            // A leftover work folder with a subfolder must be cleared, not fail the export.
            Directory.CreateDirectory(Path.Combine(folder, "_work", "old"));
            // The terrain has a heightmap resolution of 5, a 4 by 4 alphamap and a size of 50 by
            // 10 by 50.
            var data = new TerrainData { heightmapResolution = 5, alphamapResolution = 4, size = new Vector3(50, 10, 50) };
            data.SetHeights(0, 0, new float[,] { { 0.5f } });
            data.terrainLayers = new[] { new TerrainLayer { name = "grass" }, new TerrainLayer { name = "rock" } };
            var splat = data.GetAlphamaps(0, 0, 4, 4);
            // Index [3, 2, 1] is row 3, column 2, layer 1 ("rock"). Setting it to 1 gives one cell
            // a recognizable weight to look for after reading back.
            splat[3, 2, 1] = 1;
            data.SetAlphamaps(0, 0, splat);
            var source = Terrain.CreateTerrainGameObject(data);
            source.name = "island";
            // ContinueWith turns the non-generic export task into a Task<int>, so the generic Wait
            // can drive it.
            Wait(TerrainSerializer.SerializeAsync(source.GetComponent<Terrain>(), folder).ContinueWith(_ => 0));
            Assert.True(File.Exists(Path.Combine(folder, "island.zip")));
            // The zip is named after the GameObject, and the _work folder, including the leftover
            // subfolder, is gone after the export.
            Assert.False(Directory.Exists(Path.Combine(folder, "_work")));

            var runner = new GameObject("runner").AddComponent<Runner>();
            var go = Wait(TerrainSerializer.DeserializeAsync(new Vector3(1, 0, 1), folder, runner));

            var copy = go.GetComponent<Terrain>().terrainData;
            // The terrain and its collider share one TerrainData instance.
            Assert.Same(copy, go.GetComponent<TerrainCollider>().terrainData);
            Assert.Equal(new Vector3(50, 10, 50), copy.size);
            Assert.Equal(0.5f, copy.GetHeights(0, 0, 1, 1)[0, 0]);
            Assert.Equal("rock", copy.terrainLayers[1].name);
            Assert.Equal(1f, copy.GetAlphamaps(0, 0, 4, 4)[3, 2, 1]);
            // The position passed to DeserializeAsync becomes the new GameObject's position.
            Assert.Equal(new Vector3(1, 0, 1), go.transform.position);
            Assert.True(TerrainSerializer.HasExistsFolderTerrain(folder));
        }
    }
}
