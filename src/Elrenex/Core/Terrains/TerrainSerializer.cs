/*
 * Saves a Unity terrain as one zip archive and rebuilds a terrain GameObject from such an archive.
 * SerializeAsync writes a meta file and four exported data files into a scratch "_work" subfolder,
 * zips that subfolder's files, then deletes it. DeserializeAsync extracts the zip files back into
 * the folder, reads the meta file, and imports the data into a newly created terrain. TerrainMeta
 * locates the meta file, and FilePathResolver joins the meta file's folder with each data file
 * name. Both directions therefore build the same file names from the same meta.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;
using Cysharp.Threading.Tasks;
using Newtonsoft.Json;
using Elrenex.Core.Coroutine;
using Elrenex._App.Core.Utils;
using Debug = UnityEngine.Debug;
using Terrain = UnityEngine.Terrain;
using Vector3 = UnityEngine.Vector3;
using TerrainCollider = UnityEngine.TerrainCollider;
using GameObject = UnityEngine.GameObject;
using Resources = UnityEngine.Resources;

namespace Elrenex.Core.Terrains
{
    public class TerrainSerializer
    {
        /// <summary>
        /// Deletes depth-first: this folder's files, then each subfolder through recursion. Only
        /// then is the folder empty enough for the non-recursive Directory.Delete call.
        /// </summary>
        private static void DeleteFolder(string folderName)
        {
            var di = new DirectoryInfo(folderName);
            foreach (var fi in di.GetFiles()) fi.Delete();
            foreach (var sub in di.GetDirectories()) {
                DeleteFolder(sub.FullName);
            }
            Directory.Delete(folderName);
        }
        
        /// <summary>
        /// Writes "&lt;GameObject name&gt;.zip" into folderPath, creating folderPath if needed. Any
        /// existing archive with that name is replaced.
        /// </summary>
        public static async System.Threading.Tasks.Task SerializeAsync(Terrain terrain, string folderPath)
        {
            if (!Directory.Exists(folderPath)) {
                Directory.CreateDirectory(folderPath);
            }
            
            //========================成果パスを用意する========================
            string workFolder = Path.Combine(folderPath, "_work");
            // Leftover files from an earlier run are cleared, so the archive holds only this run's
            // output.
            if (Directory.Exists(workFolder)) {
                DeleteFolder(workFolder);
            }
            Directory.CreateDirectory(workFolder);
            
            var archiveFilePath = Path.Combine(folderPath, terrain.gameObject.name + ".zip");
            // ZipFile.Open in Create mode throws when the file already exists, so the old archive
            // is removed first.
            if (File.Exists(archiveFilePath)) {
                File.Delete(archiveFilePath);
            }
            
            //========================一時ファイルの出力========================
            var meta = TerrainMeta.LoadFromFolder(workFolder, true);
            // The meta was just created in workFolder, so every resolved path points inside
            // "_work". meta.json is written there too and ends up in the archive, which
            // DeserializeAsync needs.
            var pathResolver = FilePathResolver.From(meta);

            await TerrainUtils.ExportTerrainDataSettingsAsync(terrain, pathResolver.TerrainDataSettings);
            await TerrainUtils.ExportHeightmapAsync(terrain, pathResolver.HeightMap);
            await TerrainUtils.ExportTextureAlphaMapsAsync(terrain, pathResolver.TextureAlphaMaps);
            await TerrainUtils.ExportTerrainLayersAsync(terrain, pathResolver.TerrainLayers);
            
            //========================成果物をアーカイブする========================
            using (ZipArchive archive = ZipFile.Open(archiveFilePath, ZipArchiveMode.Create))
            {
                // Only top-level files are enumerated, and each entry is named by its file name
                // alone. The archive is therefore flat, and extracting it puts meta.json and the
                // data files side by side.
                foreach (var file in Directory.EnumerateFiles(workFolder)) {
                    archive.CreateEntryFromFile(file, Path.GetFileName(file));
                }
            }
            
            //========================後処理========================
            DeleteFolder(workFolder);
            Debug.Log("Serialize Terrain complete.");
        }
        
        /// <summary>
        /// Returns the new terrain GameObject placed at position. folderPath must hold either the
        /// archive or the already extracted meta.json; otherwise TerrainMeta throws "Meta file not
        /// found".
        /// </summary>
        public static async Task<GameObject> DeserializeAsync(Vector3 position, string folderPath, ICoroutineRunner coroutineRunner)
        {
            //========================ファイルの読み込み========================
            await UniTask.SwitchToThreadPool();

            // SerializeAsync leaves only the archive, so its files are extracted into the folder
            // first; this replaces any files extracted earlier.
            foreach (var archiveFilePath in Directory.GetFiles(folderPath, "*.zip")) ZipFile.ExtractToDirectory(archiveFilePath, folderPath, true);
            // No init flag is passed, so a missing meta.json throws here instead of creating an
            // empty meta.
            var meta = TerrainMeta.LoadFromFolder(folderPath);
            var pathResolver = FilePathResolver.From(meta);

            // Unity terrain, GameObject and Resources calls must run on the main thread, so
            // everything from here on stays there; only the archive and the meta file are read on the
            // thread pool.
            await UniTask.SwitchToMainThread();
            var go = await TerrainUtils.CreateTerrainGameObjectAsync(pathResolver.TerrainDataSettings);
            go.transform.position = position;
            
            var terrain = go.GetComponent<Terrain>();
            // The material is loaded by resource name "TerrainLit" from a Resources folder.
            terrain.materialTemplate = Resources.Load<UnityEngine.Material>("TerrainLit");
            // The collider gets the same TerrainData instance as the terrain, so the heights
            // imported below apply to both.
            go.GetComponent<TerrainCollider>().terrainData = terrain.terrainData;
            
            await TerrainUtils.ImportTerrainLayersAsync(terrain, pathResolver.TerrainLayers);
            await TerrainUtils.ImportTextureAlphaMapsAsync(terrain, pathResolver.TextureAlphaMaps);
            // Only the heightmap import receives coroutineRunner. The three imports run in this
            // order, each awaited before the next starts.
            await TerrainUtils.ImportHeightmapAsync(terrain, pathResolver.HeightMap, coroutineRunner);
            
            Debug.Log("Deserialize Terrain complete.");
            return go;
        }

        
        /// <summary>
        /// Returns true only when path exists and holds at least one file or subfolder. A missing
        /// or empty folder gives false. The console messages name the 'terrains' folder whatever
        /// path is passed.
        /// </summary>
        public static bool HasExistsFolderTerrain(string path)
        {
            // ディレクトリが存在するか確認
            if (Directory.Exists(path)) {
                // ディレクトリが存在する場合、その中のファイルとディレクトリを確認
                if (IsDirectoryEmpty(path)) {
                    Console.WriteLine("The 'terrains' folder is empty.");
                    return false;
                } else {
                    Console.WriteLine("The 'terrains' folder is not empty.");
                    return true;
                }
            } else {
                Console.WriteLine("The 'terrains' folder does not exist.");
                return false;
            }
        }
        
        /// <summary>
        /// フォルダが空かどうかを確認するメソッド
        /// </summary>
        /// <param name="path">フォルダのパス</param>
        /// <returns>空の場合はtrue、そうでない場合はfalse</returns>
        private static bool IsDirectoryEmpty(string path)
        {
            // ディレクトリ内のファイルとサブディレクトリが存在するか確認
            return Directory.GetFiles(path).Length == 0 && Directory.GetDirectories(path).Length == 0;
        }
        
        /// <summary>
        /// JSON shape of meta.json. BasePath is excluded and is set from the meta file's own
        /// location at load or creation time.
        /// </summary>
        [Serializable]
        private class TerrainMeta
        {
            public static readonly string MetaFileName = "meta.json";
            
            [JsonIgnore]
            public string BasePath { get; private set; }
            
            [Serializable]
            public class Contents
            {
                /// <summary>
                /// The file names are fixed relative names. In Textures and TextureAlphaMaps, "#"
                /// is replaced by a layer index.
                /// </summary>
                public readonly string HeightMap         = "height_map.bin";       // 地形の高さマップ
                public readonly string Trees             = "trees.txt";            // 地形の木オブジェクトの位置情報
                public readonly string TerrainLayers     = "layers.json";          // 地形のレイヤー情報
                public readonly string TerrainDataSettings = "settings.json";       // 地形のセッティング情報
                public readonly string Textures          = "texture_#.png";        // 地形のテクスチャ情報
                public readonly string TextureAlphaMaps  = "texture_#_alpha.png";  // 地形のテクスチャアルファ情報
            }
            public Contents contents { get; } = new Contents();
            public TerrainUtils.TerrainDataSettings TerrainDataSettings;
            
            /// <summary>
            /// Creates a meta with default contents, writes it to metaFilePath at once, and returns
            /// it with BasePath set to that file's directory.
            /// </summary>
            public static TerrainMeta Init(string metaFilePath)
            {
                var meta = new TerrainMeta {
                    BasePath = Path.GetDirectoryName(metaFilePath)
                };
                File.WriteAllText(metaFilePath, JsonConvert.SerializeObject(meta));
                return meta;
            }
            
            public static TerrainMeta Load(string metaFilePath)
            {
                // If the JSON deserializes to null, for example when the file text is just "null",
                // an exception is thrown instead of returning null.
                var meta = JsonConvert.DeserializeObject<TerrainMeta>(File.ReadAllText(metaFilePath));
                if (meta == null) {
                    throw new Exception("Invalid meta file");
                }
                // BasePath comes from where the file was read, not from its contents. A meta
                // written in "_work" and extracted elsewhere therefore resolves paths relative to
                // its new folder.
                meta.BasePath = Path.GetDirectoryName(metaFilePath);
                return meta;
            }
            
            /// <summary>
            /// A missing meta.json throws unless initIfNotExist is true, in which case a fresh one
            /// is written and returned.
            /// </summary>
            public static TerrainMeta LoadFromFolder(string folderPath, bool initIfNotExist = false)
            {
                var metaFilePath = Path.Combine(folderPath, MetaFileName);
                if (!File.Exists(metaFilePath)) {
                    if (!initIfNotExist) {
                        throw new Exception("Meta file not found");
                    }
                    return Init(metaFilePath);
                }
                return Load(metaFilePath);
            }
        }
        
        /// <summary>
        /// Turns the meta's relative file names into full paths under the meta's BasePath. Each
        /// property is computed on every read, so it reflects the current BasePath.
        /// </summary>
        private class FilePathResolver
        {
            public string Meta
            {
                get => Path.Combine(m_meta.BasePath, TerrainMeta.MetaFileName);
            }
            
            public string HeightMap
            {
                get => Path.Combine(m_meta.BasePath, m_meta.contents.HeightMap);
            }

            public string Trees
            {
                get => Path.Combine(m_meta.BasePath, m_meta.contents.Trees);                
            }

            public string TerrainLayers
            {
                get => Path.Combine(m_meta.BasePath, m_meta.contents.TerrainLayers);
            }

            public string TerrainDataSettings
            {
                get => Path.Combine(m_meta.BasePath, m_meta.contents.TerrainDataSettings);
            }

            /// <summary>
            /// Returns a function of the layer index. With BasePath "dir", index 2 gives
            /// "dir/texture_2.png".
            /// </summary>
            public Func<int, string> Textures
            {
                get => (int idx) => Path.Combine(m_meta.BasePath, m_meta.contents.Textures.Replace("#", idx.ToString()));
            }

            public Func<int, string> TextureAlphaMaps
            {
                // Same substitution for alpha maps: index 0 gives "texture_0_alpha.png" under
                // BasePath.
                get => (int idx) => Path.Combine(m_meta.BasePath, m_meta.contents.TextureAlphaMaps.Replace("#", idx.ToString()));
            }


            private TerrainMeta m_meta;
            
            
            /// <summary>
            /// Keeps a reference to meta, not a copy, so later BasePath changes show up in the
            /// resolved paths.
            /// </summary>
            public static FilePathResolver From(TerrainMeta meta)
            {
                return new FilePathResolver { m_meta = meta };
            }
        }
    }
}
