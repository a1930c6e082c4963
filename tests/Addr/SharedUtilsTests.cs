/*
 * Exercises the shared helpers on a booted Unity host: writing bytes under the save folder,
 * counting a room layout's resources, downloading and unzipping a layout archive with cache
 * cleanup, and several small conversion and mesh helpers. Work that finishes on later frames is
 * waited for, either with UnityHost.RunUntil polling a condition or with
 * ScopedAddressableTests.Await blocking on a task, and only then checked.
 */
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.IO.Compression;
using Elrenex.Shared.Datas;
using Elrenex.Shared.Utils;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityStandIn;
using Xunit;

namespace Elrenex.Tests.Addr
{
    public class SharedUtilsTests
    {
        [Fact]
        public void WriteToDiskSavesTheFileUnderTheKeysFolder()
        {
            UnityHost.Boot();
            // The key is expected to resolve to world1/model1/v/data.bin under the default save
            // path, with a "v" folder between the model and the file name.
            GlobalHelper.WriteToDisk("@world1:model1/data.bin", new byte[] { 1, 2, 3 });

            var file = Path.Combine(Constant.DEFAULT_SAVE_PATH, "world1", "model1", "v", "data.bin");
            // The write is not assumed complete when WriteToDisk returns, so frames are run until
            // the file appears before its bytes are read.
            Assert.True(UnityHost.RunUntil(() => File.Exists(file)));
            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(file));
        }

        [Fact]
        public void ResourcesOfALayoutAreCountedOnce()
        {
            UnityHost.Boot();
            // Sound builds a component JObject whose $type names the Sound component and whose
            // resources array holds one resourceId entry per argument.
            JObject Sound(params string[] ids) => new JObject { ["$type"] = "Elrenex.Core.Component.Sound, Elrenex.Core", ["resources"] = new JArray(ids.Select(id => new JObject { ["resourceId"] = id })) };
            // Traced count: the "tree" resource key gives 1, and the sound ids a, b, b, c give 3
            // distinct ids, since the shared "b" is counted once, so the total is 4.
            var layout = new RoomLayoutData
            {
                Entities = new List<EntityData>
                {
                    new EntityData { Resource = new ResourceData { key = "tree" }, Components = new[] { Sound("a", "b") } },
                    new EntityData { Components = new[] { Sound("b", "c") } },
                }
            };

            // 2 entities, 1 without a resource key, 3 distinct sound resources.
            Assert.Equal(4, GlobalHelper.CalculateResourcesCount(layout));
        }

        [Fact]
        public void LayoutZipIsUnzippedAndAFullCacheIsPurged()
        {
            UnityHost.Boot();
            var downloads = Path.Combine(Application.persistentDataPath, "Downloads");
            Directory.CreateDirectory(downloads);
            // A file sized exactly at the cleanup threshold makes the Downloads cache count as
            // full, and the test expects the next layout download to delete it.
            using (var old = File.Create(Path.Combine(downloads, "old.bin"))) old.SetLength(Constant.DownloadsCacheCleanupThresholdBytes);
            // The served folder holds w1.zip with a single layout.json entry, which FileServer
            // then exposes over HTTP at server.Url.
            var served = AddrContent.NewFolder();
            using (var zip = ZipFile.Open(Path.Combine(served, "w1.zip"), ZipArchiveMode.Create))
            using (var writer = new StreamWriter(zip.CreateEntry("layout.json").Open())) writer.Write("{\"Entities\":[]}");
            using var server = new FileServer(served);

            ScopedAddressableTests.Await(GlobalHelper.DownloadLayoutModelZip(server.Url + "w1.zip", "w1"));

            Assert.False(File.Exists(Path.Combine(downloads, "old.bin")));
            // After a successful download, ASSET_PATH_SERVER points at Downloads/w1, named after
            // the second argument, and ReadJsonAfterExtractAsync reads layout.json from that
            // extracted folder.
            Assert.Equal(Path.Combine(downloads, "w1"), Constant.ASSET_PATH_SERVER);
            Assert.Equal("{\"Entities\":[]}", ScopedAddressableTests.Await(GlobalHelper.ReadJsonAfterExtractAsync("layout.json")));
            // A URL with nothing behind it is expected to fault the task rather than throw at the
            // call, so frames run until it completes and its inner exception is checked.
            var missing = GlobalHelper.DownloadLayoutModelZip(server.Url + "missing.zip", "w2");
            Assert.True(UnityHost.RunUntil(() => missing.IsCompleted));
            Assert.IsType<IOException>(missing.Exception.InnerException);
            Directory.Delete(served, true);
        }

        [Fact]
        public void SmallHelpersGiveTheirValues()
        {
            UnityHost.Boot();
            Assert.Equal("w1", GlobalHelper.GetWorldId("w1_session_2"));
            // Hex is read as RRGGBBAA: alpha 0x80 is 128, giving 128/255 for the alpha channel.
            Assert.Equal(new Color(1f, 0f, 0f, 128 / 255f), GlobalHelper.ConvertStringToColor("#FF000080"));
            // The comma form with a red value of 2 is expected to come back as Color.white.
            Assert.Equal(Color.white, GlobalHelper.ConvertStringToColor("2,0,0,1"));
            // 1.2351 has 0.0051 past the second decimal, more than half a step, so rounding to 2
            // places gives 1.24.
            Assert.Equal(1.24f, TaskUtil.Round(1.2351f, 2));
            Assert.Equal(3f, SvTimelineUtil.Pos2Sec(SvTimelineUtil.Sec2Pos(3f)));
            var root = new GameObject("Root");
            var triangle = new Mesh { vertices = new[] { Vector3.zero, Vector3.right, Vector3.up }, triangles = new[] { 0, 1, 2 } };
            var material = new Material(Shader.Find("Standard"));
            // Part makes a child of root at the given x, sharing one triangle mesh and one
            // material, and returns its MeshFilter.
            MeshFilter Part(float x)
            {
                var part = new GameObject("Part");
                part.transform.SetParent(root.transform);
                part.transform.localPosition = new Vector3(x, 0, 0);
                part.AddComponent<MeshRenderer>().sharedMaterials = new[] { material };
                var filter = part.AddComponent<MeshFilter>();
                filter.sharedMesh = triangle;
                return filter;
            }
            // Two triangles give 3 + 3 = 6 vertices; vertex 4 is the second part's Vector3.right
            // shifted by its x of 5, so (6,0,0) shows parts are placed by their transforms, and
            // the single shared material is expected to appear once.
            var (mesh, materials) = GlobalHelper.MeshCombiner(new[] { Part(0), Part(5) });
            Assert.Equal(6, mesh.vertexCount);
            Assert.Same(material, Assert.Single(materials));
            Assert.Equal(new Vector3(6, 0, 0), mesh.vertices[4]);
            // HasComponent is expected to match on the component's "$type" value.
            Assert.True(new RoomObjectChecker().HasComponent(new List<SceneObject> { new SceneObject { components = new[] { new JObject { ["$type"] = "Light" } } } }, "Light"));
        }
    }
}
