// Stand-in for Unity's terrain module (Terrain, TerrainData, TerrainCollider, TerrainLayer): stores heights, alpha maps and layers in memory.
using System;

namespace UnityEngine
{
    /// <summary>Draws its TerrainData in Unity; here it only holds it.</summary>
    public sealed class Terrain : Behaviour
    {
        public TerrainData terrainData { get; set; }
        public Material materialTemplate { get; set; }

        /// <summary>A new GameObject named "Terrain" with a Terrain and a TerrainCollider that share the data.</summary>
        public static GameObject CreateTerrainGameObject(TerrainData assignTerrain)
        {
            var go = new GameObject("Terrain", typeof(Terrain), typeof(TerrainCollider));
            go.GetComponent<Terrain>().terrainData = assignTerrain;
            go.GetComponent<TerrainCollider>().terrainData = assignTerrain;
            return go;
        }
    }

    public sealed class TerrainCollider : Collider
    {
        public TerrainData terrainData { get; set; }
    }

    /// <summary>One paintable surface of a terrain.</summary>
    public sealed class TerrainLayer : Object
    {
        public Vector2 tileSize { get; set; } = new Vector2(15, 15);
        public Vector2 tileOffset { get; set; }
    }

    /// <summary>
    /// A square height grid (values 0..1, indexed [y, x]) and alpha maps of alphamapResolution²
    /// texels with one weight per terrain layer (indexed [y, x, layer]).
    /// </summary>
    public sealed class TerrainData : Object
    {
        private float[,] _heights = new float[33, 33];
        private float[,,] _alphamaps = new float[16, 16, 0];
        private TerrainLayer[] _layers = new TerrainLayer[0];

        public Vector3 size { get; set; } = new Vector3(1000, 600, 1000);

        /// <summary>Setting it clears the heights to a grid of the new size.</summary>
        public int heightmapResolution
        {
            get => _heights.GetLength(0);
            set => _heights = new float[value, value];
        }

        /// <summary>Setting it clears the alpha maps to the new size.</summary>
        public int alphamapResolution
        {
            get => _alphamaps.GetLength(0);
            set => _alphamaps = new float[value, value, _layers.Length];
        }

        public int alphamapWidth => _alphamaps.GetLength(1);
        public int alphamapHeight => _alphamaps.GetLength(0);
        public int alphamapLayers => _alphamaps.GetLength(2);

        /// <summary>Setting it keeps the weights of the layers that stay (by index).</summary>
        public TerrainLayer[] terrainLayers
        {
            get => (TerrainLayer[])_layers.Clone();
            set
            {
                _layers = (TerrainLayer[])(value ?? new TerrainLayer[0]).Clone();
                var maps = new float[alphamapHeight, alphamapWidth, _layers.Length];
                for (var y = 0; y < alphamapHeight; y++)
                    for (var x = 0; x < alphamapWidth; x++)
                        for (var l = 0; l < Math.Min(_layers.Length, alphamapLayers); l++)
                            maps[y, x, l] = _alphamaps[y, x, l];
                _alphamaps = maps;
            }
        }

        public float[,] GetHeights(int xBase, int yBase, int width, int height)
        {
            var result = new float[height, width];
            for (var y = 0; y < height; y++)
                for (var x = 0; x < width; x++)
                    result[y, x] = _heights[yBase + y, xBase + x];
            return result;
        }

        /// <summary>Heights are clamped to 0..1.</summary>
        public void SetHeights(int xBase, int yBase, float[,] heights)
        {
            for (var y = 0; y < heights.GetLength(0); y++)
                for (var x = 0; x < heights.GetLength(1); x++)
                    _heights[yBase + y, xBase + x] = Mathf.Clamp01(heights[y, x]);
        }

        /// <summary>Unity defers the LOD rebuild until SyncHeightmap; the heights are stored at once.</summary>
        public void SetHeightsDelayLOD(int xBase, int yBase, float[,] heights) => SetHeights(xBase, yBase, heights);

        /// <summary>Rebuilds LODs and collision in Unity; nothing is derived from the heights here.</summary>
        public void SyncHeightmap() { }

        public float[,,] GetAlphamaps(int x, int y, int width, int height)
        {
            var result = new float[height, width, alphamapLayers];
            for (var j = 0; j < height; j++)
                for (var i = 0; i < width; i++)
                    for (var l = 0; l < alphamapLayers; l++)
                        result[j, i, l] = _alphamaps[y + j, x + i, l];
            return result;
        }

        public void SetAlphamaps(int x, int y, float[,,] map)
        {
            if (map.GetLength(2) != alphamapLayers) throw new ArgumentException($"The map has {map.GetLength(2)} layers; the terrain has {alphamapLayers}.");
            for (var j = 0; j < map.GetLength(0); j++)
                for (var i = 0; i < map.GetLength(1); i++)
                    for (var l = 0; l < alphamapLayers; l++)
                        _alphamaps[y + j, x + i, l] = map[j, i, l];
        }
    }
}
