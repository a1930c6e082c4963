/*
 * Saves a terrain as separate files and rebuilds it from them: a JSON file of sizes, a binary
 * heightmap, one PNG per four splat layers, and a JSON list of layer tiling. A rebuild starts with
 * CreateTerrainGameObjectAsync on the sizes file. ImportTerrainLayersAsync comes before
 * ImportTextureAlphaMapsAsync, because the layer count decides how many PNGs are read.
 * ImportHeightmapAsync finishes on a coroutine runner. The methods share no state and meet only
 * through the file formats, so each export and its import must change together.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Elrenex.Core.Coroutine;
using UnityEngine;

namespace Elrenex._App.Core.Utils
{
    /// <summary>
    /// Writes a terrain's settings, heightmap, alpha maps and layers to files, and reads them back
    /// onto a new terrain. Every file goes exactly to the path it is given.
    /// </summary>
    public static class TerrainUtils
    {
        /// <summary>
        /// The sizes a new TerrainData needs before its maps can be imported.
        /// </summary>
        [Serializable]
        public class TerrainDataSettings
        {
            /// <summary>
            /// Heightmap samples per side, which is also the side of the array that
            /// ExportHeightmapAsync writes.
            /// </summary>
            public int heightmapResolution;
            public int alphamapResolution;
            /// <summary>
            /// TerrainData.size: x is the width, y the maximum height and z the length, in world
            /// units.
            /// </summary>
            public float sizeX;
            public float sizeY;
            public float sizeZ;
        }

        /// <summary>
        /// Keeps only the name, tiling and offset, so imported layers come back without textures.
        /// </summary>
        [Serializable]
        private class TerrainLayerSettings
        {
            public string name;
            public float tileSizeX;
            public float tileSizeY;
            public float tileOffsetX;
            public float tileOffsetY;
        }

        public static async Task ExportTerrainDataSettingsAsync(Terrain terrain, string path)
        {
            var data = terrain.terrainData;
            var settings = new TerrainDataSettings
            {
                heightmapResolution = data.heightmapResolution,
                alphamapResolution = data.alphamapResolution,
                sizeX = data.size.x, sizeY = data.size.y, sizeZ = data.size.z,
            };
            // Serialized by field name, so renaming a field stops older files from filling it.
            await File.WriteAllTextAsync(path, JsonConvert.SerializeObject(settings));
        }

        /// <summary>
        /// The resolution as an int, then every height as a float, row by row.
        /// </summary>
        public static async Task ExportHeightmapAsync(Terrain terrain, string path)
        {
            var resolution = terrain.terrainData.heightmapResolution;
            // Returns a [y, x] array, which the foreach below walks row by row with x changing
            // fastest.
            var heights = terrain.terrainData.GetHeights(0, 0, resolution, resolution);
            var stream = new MemoryStream();
            using (var writer = new BinaryWriter(stream))
            {
                // Layout: a 4-byte resolution, then resolution² floats. For 513 that is 4 + 4 ×
                // 263169 = 1052680 bytes.
                writer.Write(resolution);
                foreach (var height in heights) writer.Write(height);
            }
            // ToArray still works after the writer has closed the stream.
            await File.WriteAllBytesAsync(path, stream.ToArray());
        }

        /// <summary>
        /// One PNG per four layers: layer 4i+k is channel k (r, g, b, a) of texture i.
        /// </summary>
        public static async Task ExportTextureAlphaMapsAsync(Terrain terrain, Func<int, string> pathForIndex)
        {
            var data = terrain.terrainData;
            int width = data.alphamapWidth, height = data.alphamapHeight, layers = data.alphamapLayers;
            var maps = data.GetAlphamaps(0, 0, width, height);
            // One pass per started group of four layers. Six layers give textures 0 and 1, and
            // zero layers write nothing.
            for (var index = 0; index * 4 < layers; index++)
            {
                var pixels = new Color[width * height];
                for (var y = 0; y < height; y++)
                {
                    for (var x = 0; x < width; x++)
                    {
                        var color = new Color(0, 0, 0, 0);
                        // Channels past the last layer stay 0. With six layers, texture 1 fills r
                        // and g from layers 4 and 5.
                        for (var k = 0; k < 4 && index * 4 + k < layers; k++) color[k] = maps[y, x, index * 4 + k];
                        pixels[y * width + x] = color;
                    }
                }
                // RGBA32 keeps eight bits per channel, so weights come back in steps of 1/255.
                var texture = new Texture2D(width, height, TextureFormat.RGBA32, false);
                texture.SetPixels(pixels);
                texture.Apply();
                // The index is passed to pathForIndex, so the caller chooses a distinct path per
                // texture.
                await File.WriteAllBytesAsync(pathForIndex(index), texture.EncodeToPNG());
            }
        }

        public static async Task ExportTerrainLayersAsync(Terrain terrain, string path)
        {
            var layers = terrain.terrainData.terrainLayers.Select(layer => new TerrainLayerSettings
            {
                name = layer.name,
                tileSizeX = layer.tileSize.x, tileSizeY = layer.tileSize.y,
                tileOffsetX = layer.tileOffset.x, tileOffsetY = layer.tileOffset.y,
            }).ToList();
            await File.WriteAllTextAsync(path, JsonConvert.SerializeObject(layers));
        }

        /// <summary>
        /// A terrain GameObject (Terrain and TerrainCollider) on new terrain data of the saved sizes.
        /// </summary>
        public static async Task<GameObject> CreateTerrainGameObjectAsync(string settingsPath)
        {
            var settings = JsonConvert.DeserializeObject<TerrainDataSettings>(await File.ReadAllTextAsync(settingsPath));
            var data = new TerrainData
            {
                heightmapResolution = settings.heightmapResolution,
                alphamapResolution = settings.alphamapResolution,
                size = new Vector3(settings.sizeX, settings.sizeY, settings.sizeZ),
            };
            // Any heights or alpha maps are filled in later by the import methods, which expect
            // these saved resolutions.
            return Terrain.CreateTerrainGameObject(data);
        }

        public static async Task ImportTerrainLayersAsync(Terrain terrain, string path)
        {
            var layers = JsonConvert.DeserializeObject<List<TerrainLayerSettings>>(await File.ReadAllTextAsync(path));
            // Replaces the whole layer array. The alphamapLayers count read by
            // ImportTextureAlphaMapsAsync follows its length.
            terrain.terrainData.terrainLayers = layers.Select(layer => new TerrainLayer
            {
                name = layer.name,
                tileSize = new Vector2(layer.tileSizeX, layer.tileSizeY),
                tileOffset = new Vector2(layer.tileOffsetX, layer.tileOffsetY),
            }).ToArray();
        }

        /// <summary>
        /// Reads the PNGs ExportTextureAlphaMapsAsync wrote; needs the layers imported first.
        /// </summary>
        public static async Task ImportTextureAlphaMapsAsync(Terrain terrain, Func<int, string> pathForIndex)
        {
            var data = terrain.terrainData;
            int width = data.alphamapWidth, height = data.alphamapHeight, layers = data.alphamapLayers;
            // Same [y, x, layer] layout that GetAlphamaps returned on export.
            var maps = new float[height, width, layers];
            for (var index = 0; index * 4 < layers; index++)
            {
                // LoadImage resizes this placeholder to the PNG's own size.
                var texture = new Texture2D(2, 2);
                texture.LoadImage(await File.ReadAllBytesAsync(pathForIndex(index)));
                var pixels = texture.GetPixels();
                for (var y = 0; y < height; y++)
                    for (var x = 0; x < width; x++)
                        for (var k = 0; k < 4 && index * 4 + k < layers; k++)
                            maps[y, x, index * 4 + k] = pixels[y * texture.width + x][k];
            }
            // Channels beyond the layer count are never read, so the padding written on export is
            // dropped here.
            data.SetAlphamaps(0, 0, maps);
        }

        /// <summary>
        /// Sets the heights at once; the terrain's level of detail is rebuilt on the next frame by
        /// a coroutine on the runner.
        /// </summary>
        public static async Task ImportHeightmapAsync(Terrain terrain, string path, ICoroutineRunner coroutineRunner)
        {
            // The reader is disposed when the method returns.
            using var reader = new BinaryReader(new MemoryStream(await File.ReadAllBytesAsync(path)));
            // The file's own resolution sizes the array. The terrain should have the same
            // heightmap resolution, as CreateTerrainGameObjectAsync sets from the sizes file.
            var resolution = reader.ReadInt32();
            var heights = new float[resolution, resolution];
            for (var y = 0; y < resolution; y++)
                for (var x = 0; x < resolution; x++)
                    heights[y, x] = reader.ReadSingle();
            // The coroutine runs up to its first yield inside this call, so the heights are set
            // before the task completes, but the sync happens a frame later.
            coroutineRunner.StartCoroutine(ApplyHeightmap(terrain.terrainData, heights));
        }

        private static IEnumerator ApplyHeightmap(TerrainData data, float[,] heights)
        {
            data.SetHeightsDelayLOD(0, 0, heights);
            // Waits one frame before rebuilding the level of detail.
            yield return null;
            data.SyncHeightmap();
        }
    }
}
