using System;
using Cysharp.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Elrenex.Shared.Datas;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Android;
using MTAssets.SkinnedMeshCombiner;
using static UnityEngine.GraphicsBuffer;

namespace Elrenex.Shared.Utils
{
    public static class GlobalHelper
    {
        // make random string code from guid
        public static string MakeRandomString(int stringLength)
        {
            Guid guid = Guid.NewGuid();
            string base64Guid = Convert.ToBase64String(guid.ToByteArray());

            // Some URL Safe Encoding
            base64Guid = base64Guid.Replace("=", "");
            base64Guid = base64Guid.Replace("+", "");

            // check Length
            if (stringLength <= 0 || stringLength > base64Guid.Length)
            {
                throw new ArgumentException("Length must be between 1 and " + base64Guid.Length);
            }
            return base64Guid.Substring(0, stringLength);
        }

        public static bool IsLocalUri(string path)
        {
            return path.StartsWith("file://");
        }

        public static async void WriteToDisk(string fileName, byte[] data)
        {
            var saveLocation = Path.Combine(await GetSavePath(fileName), Path.GetFileName(fileName));
            var parentDir = Path.GetDirectoryName(saveLocation);
            if (!string.IsNullOrEmpty(parentDir))
            {
                Directory.CreateDirectory(parentDir);
            }
            File.WriteAllBytes(saveLocation, data);
        }

        public static async UniTask<string> GetSavePath(string resourceKey, string version = "")
        {
            await UniTask.SwitchToMainThread();

            // Split the key by ':' to extract world_id and model_id
            var keyParts = GetDetailsFromKey(resourceKey);
            if (keyParts == null)
            {
                Debug.LogError("Invalid resource key format. Expected format: " + resourceKey);
                return string.Empty;
            }

            var worldId = keyParts.Item1;
            var modelId = keyParts.Item2;

            // Combine the default save path with the extracted world_id and model_id
            var saveLocationWithID = Path.Combine(Constant.DEFAULT_SAVE_PATH, worldId, modelId, "v" + version);

            // Create directory if it doesn't exist
            if (!Directory.Exists(saveLocationWithID))
            {
                Directory.CreateDirectory(saveLocationWithID);
            }

            // Return the absolute path
            return Path.GetFullPath(saveLocationWithID);
        }

        private static Tuple<string, string> GetDetailsFromKey(string key)
        {
            Tuple<string, string> result = null;

            if (key.StartsWith("@"))
            {
                key = key.Substring(1);
            }

            // Split the key by ':' to extract world_id and model_id
            var keyParts = key.Split(':');
            if (keyParts.Length >= 2)
            {
                // Remove extra suffix from model_id if any
                var worldId = keyParts[0];
                var modelId = keyParts[1].Split('/')[0];

                result = new Tuple<string, string>(worldId, modelId);
            }

            return result;
        }

        public static Mesh CombineMeshesByMeshFilter(MeshFilter[] meshFilters)
        {
            Mesh myMesh = new Mesh();
            if (meshFilters.Length > 0)
            {
                CombineInstance[] combine = new CombineInstance[meshFilters.Length];

                for (var i = 0; i < meshFilters.Length; i++)
                {
                    Matrix4x4 meshTransform = Matrix4x4.TRS(meshFilters[i].transform.localPosition, meshFilters[i].transform.localRotation, meshFilters[i].transform.localScale);
                    combine[i].mesh = meshFilters[i].mesh; // Assuming each object has one mesh in this example
                    combine[i].transform = meshTransform;
                }

                myMesh.CombineMeshes(combine, true, true);
            }
            return myMesh;
        }

        /// <summary>
        /// 그룹(submesh 기준) 병합. MeshFilter 단위로 MeshRenderer를 찾아 머티리얼과 함께 묶음.
        /// </summary>
        public static (Mesh combinedMesh, Material[] materials) MeshCombinerLocalObject(MeshFilter[] meshFilters)
        {
            Dictionary<Material, List<CombineInstance>> materialGroups = new Dictionary<Material, List<CombineInstance>>();

            foreach (MeshFilter meshFilter in meshFilters)
            {
                var meshRenderer = meshFilter.GetComponent<MeshRenderer>();
                if (meshRenderer == null || meshFilter.sharedMesh == null)
                    continue;

                Material[] materials = meshRenderer.sharedMaterials;
                Mesh coreMesh = meshFilter.sharedMesh;

                for (int subMeshIndex = 0; subMeshIndex < coreMesh.subMeshCount && subMeshIndex < materials.Length; subMeshIndex++)
                {
                    Material material = materials[subMeshIndex];
                    if (!materialGroups.ContainsKey(material))
                    {
                        materialGroups[material] = new List<CombineInstance>();
                    }

                    CombineInstance instance = new CombineInstance
                    {
                        mesh = coreMesh,
                        subMeshIndex = subMeshIndex,
                        transform = meshFilter.transform.localToWorldMatrix
                    };
                    materialGroups[material].Add(instance);
                }
            }

            if (materialGroups.Count == 0)
                return (null, null);

            List<CombineInstance> finalCombine = new List<CombineInstance>();
            List<Material> finalMaterials = new List<Material>();

            foreach (var group in materialGroups)
            {
                Mesh mergedMesh = new Mesh { indexFormat = UnityEngine.Rendering.IndexFormat.UInt32 };
                mergedMesh.CombineMeshes(group.Value.ToArray(), mergeSubMeshes: true, useMatrices: true);

                // 머티리얼 하나만 있는 하나의 submesh 역할을 하도록
                finalCombine.Add(new CombineInstance
                {
                    mesh = mergedMesh,
                    subMeshIndex = 0,
                    transform = Matrix4x4.identity
                });

                finalMaterials.Add(group.Key);
            }

            Mesh combinedMesh = new Mesh { indexFormat = UnityEngine.Rendering.IndexFormat.UInt32 };
            combinedMesh.CombineMeshes(finalCombine.ToArray(), mergeSubMeshes: false, useMatrices: false);

            return (combinedMesh, finalMaterials.ToArray());
        }

        /// <summary>
        /// 하위 오브젝트 메쉬를 머티리얼 기준으로 그룹화해서 병합 (root space 변환)
        /// </summary>
        public static (Mesh combinedMesh, Material[] materials) MeshCombiner(MeshFilter[] meshFilters)
        {
            if (meshFilters == null || meshFilters.Length == 0)
                return (null, null);

            // 월드 기준으로 병합할 root transform
            var rootTransform = meshFilters[0].transform.root;
            Matrix4x4 rootWorldToLocal = rootTransform.worldToLocalMatrix; // root 기준 상대 변환

            Dictionary<Material, List<CombineInstance>> materialGroups = new();

            // MeshFilter 별 MeshRenderer 매칭해서 머티리얼 단위로 그룹화
            foreach (MeshFilter meshFilter in meshFilters)
            {
                var meshRenderer = meshFilter.GetComponent<MeshRenderer>();
                if (meshRenderer == null || meshFilter.sharedMesh == null)
                    continue;

                Material[] materials = meshRenderer.sharedMaterials;
                Mesh coreMesh = meshFilter.sharedMesh;

                for (int subMeshIndex = 0; subMeshIndex < coreMesh.subMeshCount && subMeshIndex < materials.Length; subMeshIndex++)
                {
                    Material material = materials[subMeshIndex];
                    if (!materialGroups.ContainsKey(material))
                    {
                        materialGroups[material] = new List<CombineInstance>();
                    }

                    CombineInstance instance = new CombineInstance
                    {
                        mesh = coreMesh,
                        subMeshIndex = subMeshIndex,
                        transform = rootWorldToLocal * meshFilter.transform.localToWorldMatrix
                    };
                    materialGroups[material].Add(instance);
                }
            }

            if (materialGroups.Count == 0)
                return (null, null);

            List<CombineInstance> finalCombine = new();
            List<Material> finalMaterials = new();

            foreach (var group in materialGroups)
            {
                Mesh mergedMesh = new Mesh { indexFormat = UnityEngine.Rendering.IndexFormat.UInt32 };
                mergedMesh.CombineMeshes(group.Value.ToArray(), mergeSubMeshes: true, useMatrices: true);

                finalCombine.Add(new CombineInstance
                {
                    mesh = mergedMesh,
                    subMeshIndex = 0,
                    transform = Matrix4x4.identity
                });

                finalMaterials.Add(group.Key);
            }

            Mesh combinedMesh = new Mesh { indexFormat = UnityEngine.Rendering.IndexFormat.UInt32 };
            combinedMesh.CombineMeshes(finalCombine.ToArray(), mergeSubMeshes: false, useMatrices: false);

            return (combinedMesh, finalMaterials.ToArray());
        }


        public static Mesh CombineMeshesBySkinnedMeshRenderer(SkinnedMeshRenderer skinnedMeshRenderers)
        {
            Mesh myMesh = new Mesh();
            CombineInstance[] combine = new CombineInstance[1];

            Matrix4x4 meshTransform = Matrix4x4.TRS(skinnedMeshRenderers.transform.localPosition, skinnedMeshRenderers.transform.localRotation, skinnedMeshRenderers.transform.localScale);
            combine[0].mesh = skinnedMeshRenderers.sharedMesh; // Use sharedMesh to access the mesh and file id
            combine[0].transform = meshTransform;

            myMesh.CombineMeshes(combine, mergeSubMeshes: true, useMatrices: true);
            return myMesh;
        }

        public static void CombineMeshesBySkinnedMeshRenderer(GameObject visual, Action<Mesh> cb)
        {
            visual.gameObject.AddComponent<Animator>();
            var skin = visual.gameObject.AddComponent<SkinnedMeshCombiner>();
            skin.mergeMethod = SkinnedMeshCombiner.MergeMethod.OneMeshPerMaterial;
            skin.CombineMeshes();
            skin.GetMeshCombineComplete += (mesh) => { 
                cb?.Invoke(mesh);
            };
        }

        public static void DeleteFileOrDirectory(string fileOrFolderPath)
        {
            if (IsDirectory(fileOrFolderPath) && Directory.Exists(fileOrFolderPath))
            {
                Directory.Delete(fileOrFolderPath, true);
            }
            else if (File.Exists(fileOrFolderPath))
            {
                File.Delete(fileOrFolderPath);
            }
        }
        public static bool IsDirectory(string path)
        {
            try
            {
                FileAttributes attr = File.GetAttributes(path);
                return attr.HasFlag(FileAttributes.Directory);
            }
            catch (Exception)
            {

                return false;
            }

        }

        public static void UnZip(string zipFilePath, string extractPath)
        {
            if (File.Exists(zipFilePath))
            {
                Debug.Log("Unzipping file: " + zipFilePath);
                try
                {
                    // Extract the zip file
                    ZipFile.ExtractToDirectory(zipFilePath, extractPath, overwriteFiles: true);
                    Debug.Log("Unzipping complete. Files extracted to: " + extractPath);
                }
                catch (IOException ex)
                {
                    Debug.LogError("An error occurred while unzipping the file: " + ex.Message);
                }
            }
            else
            {
                Debug.LogError("Zip file does not exist at path: " + zipFilePath);
            }
        }

        public static string GetAssetPath()
        {
            string downloadPath;

            // Check and request the necessary permissions on Android
            if (!Permission.HasUserAuthorizedPermission(Permission.FineLocation))
            {
                Permission.RequestUserPermission("android.permission.WRITE_EXTERNAL_STORAGE");
            }

            downloadPath = Path.Combine(Application.persistentDataPath, "Downloads");

            // Ensure the directory exists
            if (!Directory.Exists(downloadPath))
            {
                Directory.CreateDirectory(downloadPath);
            }

            return downloadPath;
        }

        public static bool IsEditor()
        {
#if UNITY_EDITOR
            return true;
#else
          return false;
#endif
        }

        /// <summary>
        ///  Split string by underbar and use first as worldId
        /// </summary>
        /// <param name="sessionName"></param>
        public static string GetWorldId(string sessionName)
        {
            if (!string.IsNullOrEmpty(sessionName))
            {
                var splitSession = sessionName.Split("_");
                if (splitSession != null && splitSession.Length > 0)
                {
                    return splitSession[0];
                }
            }
            return string.Empty;
        }

        public static int GetIndexByValue<TKey, TValue>(Dictionary<TKey, TValue> dict, TValue value)
        {
            var index = 0;
            foreach (var pair in dict)
            {
                if (EqualityComparer<TValue>.Default.Equals(pair.Value, value))
                {
                    return index;
                }
                index++;
            }
            return -1;
        }

        public static int CalculateResourcesCount(RoomLayoutData layoutData)
        {
            var totalCount = 0;
            var uniqueResources = new HashSet<string>();

            var list = layoutData.Entities?.Select(entity => entity.ToSceneObject()).ToList();

            totalCount += CalculateResourcesCountInList(list, uniqueResources);

            Debug.Log($"Total Unique Objects: {totalCount}");
            return totalCount;
        }

        private static int CalculateResourcesCountInList(List<SceneObject> entities, HashSet<string> uniqueResources)
        {
            var totalCount = 0;

            if (entities == null || entities.Count == 0)
            {
                return totalCount;
            }
            Debug.Log($"Total entities: {entities.Count}");
            totalCount += entities.Count;
            //Room Object Resource.Key가 비어있는 경우 제외
            var emptyCount = entities.Count(obj => string.IsNullOrEmpty(obj.resource.key));
            totalCount -= emptyCount;
            Debug.Log($"Total empty objects: {emptyCount}");            

            foreach (var entity in entities)
            {
                totalCount += CalculateResourceCountInObject(entity, uniqueResources);
            }
            return totalCount;
        }

        private static int CalculateResourceCountInObject(SceneObject sceneObject, HashSet<string> uniqueResources)
        {
            var count = 0;
            var targetComponentTypes = new HashSet<string>
        {
            "Elrenex.Core.Component.Animation, Elrenex.Core",
            "Elrenex.Core.Component.Sound, Elrenex.Core"
        };

            foreach (var component in sceneObject.components)
            {
                if (component.TryGetValue("$type", out JToken typeToken))
                {
                    var componentType = typeToken.ToString();

                    // 타겟 컴포넌트 유형과 일치하는 컴포넌트만 처리
                    if (!targetComponentTypes.Contains(componentType))
                        continue;

                    switch (componentType)
                    {
                        case "Elrenex.Core.Component.Animation, Elrenex.Core":
                            count += CountResourcesInAnimationComponent(component, uniqueResources);
                            break;

                        case "Elrenex.Core.Component.Sound, Elrenex.Core":
                            count += CountResourcesInSoundComponent(component, uniqueResources);
                            break;

                        default:
                            break;
                    }
                }
            }

            return count;
        }

        private static int CountResourcesInAnimationComponent(JObject component, HashSet<string> uniqueResources)
        {
            var count = 0;
            if (component.TryGetValue("animationClips", out JToken animationClipsToken) && animationClipsToken is JArray animationClips)
            {
                foreach (var clip in animationClips)
                {
                    var resourceId = clip["resourceId"]?.ToString();
                    if (!string.IsNullOrEmpty(resourceId) && uniqueResources.Add(resourceId))
                    {
                        Debug.Log("Animation Resource: " + resourceId);
                        count++;
                    }
                }
            }
            return count;
        }

        private static int CountResourcesInSoundComponent(JObject component, HashSet<string> uniqueResources)
        {
            var count = 0;
            if (component.TryGetValue("resources", out JToken soundResourcesToken) && soundResourcesToken is JArray soundResources)
            {
                foreach (var resource in soundResources)
                {
                    var resourceId = resource["resourceId"]?.ToString();
                    if (!string.IsNullOrEmpty(resourceId) && uniqueResources.Add(resourceId))
                    {
                        Debug.Log("Sound Resource: " + resourceId);
                        count++;
                    }
                }
            }
            return count;
        }

        public static async Task DownloadLayoutModelZip(string linkProjectFile, string worldId)
        {
            var assetPath = GetAssetPath();
            Constant.ASSET_PATH_SERVER = Path.Combine(assetPath, worldId);

            await CleanupDownloadCacheAsync(assetPath, worldId);

            var filePath = Path.Combine(assetPath, worldId + ".zip");

            await new FileDownloader().DownloadAsync(linkProjectFile, filePath, null);
            UnZip(filePath, Path.Combine(assetPath, worldId));
        }

        /// <summary>
        /// Downloads 디렉토리 전체 크기가 4GB를 넘으면 캐시 전체를 삭제하고,
        /// 그렇지 않으면 이번에 받으려는 월드(worldId) 폴더와 같은 이름의 zip 파일만 정리합니다.
        /// </summary>
        private static async Task CleanupDownloadCacheAsync(string downloadRoot, string worldId)
        {
            if (string.IsNullOrEmpty(downloadRoot) || !Directory.Exists(downloadRoot))
                return;

            var totalSizeBytes = GetDirectorySize(downloadRoot);
            var thresholdBytes = Constant.DownloadsCacheCleanupThresholdBytes;

            var totalSizeMB = totalSizeBytes / (1024L * 1024L);
            if (totalSizeBytes >= thresholdBytes)
            {
                Debug.LogWarning($"[GlobalHelper] Downloads cache {totalSizeMB}MB >= {4096L}MB threshold. Purging entire cache: {downloadRoot}");
                await DeleteDirectoryWithRetryAsync(downloadRoot);
            }
            else
            {
                Debug.Log($"[GlobalHelper] Downloads cache {totalSizeMB}MB < {4096L}MB threshold. Clearing only world '{worldId}'.");
                await DeleteDirectoryWithRetryAsync(Path.Combine(downloadRoot, worldId));
                await DeleteFileWithRetryAsync(Path.Combine(downloadRoot, worldId + ".zip"));
            }
        }

        /// <summary>
        /// 주어진 디렉토리 안의 모든 파일 사이즈 합(byte)을 재귀적으로 반환합니다.
        /// 접근 권한 문제로 한 파일을 읽지 못해도 전체 측정에는 영향을 주지 않도록 개별 예외를 무시합니다.
        /// </summary>
        public static long GetDirectorySize(string path)
        {
            long total = 0;
            try
            {
                var directoryInfo = new DirectoryInfo(path);
                foreach (var fileInfo in directoryInfo.EnumerateFiles("*", SearchOption.AllDirectories))
                {
                    try
                    {
                        total += fileInfo.Length;
                    }
                    catch
                    {
                        // 개별 파일 사이즈 측정 실패는 무시
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogWarning($"[GlobalHelper] GetDirectorySize failed for '{path}': {e.Message}");
            }
            return total;
        }

        /// <summary>
        /// 디렉토리를 삭제합니다. 파일 핸들 해제가 아직 OS에 반영되지 않아
        /// IOException/UnauthorizedAccessException이 발생하면 짧은 간격으로 재시도합니다.
        /// </summary>
        public static async Task DeleteDirectoryWithRetryAsync(string path)
        {
            if (string.IsNullOrEmpty(path) || !Directory.Exists(path))
                return;

            var maxRetries = Math.Max(1, 5);
            for (var attempt = 1; attempt <= maxRetries; attempt++)
            {
                try
                {
                    Directory.Delete(path, true);
                    break;
                }
                catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
                {
                    if (attempt == maxRetries)
                    {
                        Debug.LogError($"[GlobalHelper] Failed to delete directory '{path}' after {maxRetries} attempts: {e}");
                        throw;
                    }
                    Debug.LogWarning($"[GlobalHelper] Directory '{path}' locked (attempt {attempt}/{maxRetries}), retrying: {e.Message}");
                    await Task.Delay(150 * attempt);
                }
            }
        }

        /// <summary>
        /// 파일을 삭제합니다. 아직 핸들이 해제되지 않아 IOException/UnauthorizedAccessException이
        /// 발생하면 짧은 간격으로 재시도합니다.
        /// </summary>
        public static async Task DeleteFileWithRetryAsync(string path)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
                return;

            var maxRetries = Math.Max(1, 5);
            for (var attempt = 1; attempt <= maxRetries; attempt++)
            {
                try
                {
                    File.Delete(path);
                    break;
                }
                catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
                {
                    if (attempt == maxRetries)
                    {
                        Debug.LogError($"[GlobalHelper] Failed to delete file '{path}' after {maxRetries} attempts: {e}");
                        throw;
                    }
                    Debug.LogWarning($"[GlobalHelper] File '{path}' locked (attempt {attempt}/{maxRetries}), retrying: {e.Message}");
                    await Task.Delay(150 * attempt);
                }
            }
        }

        public static async Task<string> ReadJsonAfterExtractAsync(string fileName)
        {
            var destinationPath = Path.Combine(Constant.ASSET_PATH_SERVER, fileName);
            if (File.Exists(destinationPath))
            {
                return await File.ReadAllTextAsync(destinationPath);
            }
            return string.Empty;
        }
        public static Color ConvertStringToColor(string colorString)
        {
            if (colorString.StartsWith("#"))
            {
                // Handle HEX format (#RRGGBB or #RRGGBBAA)
                try
                {
                    colorString = colorString.TrimStart('#');
                    float r = 0, g = 0, b = 0, a = 1;

                    if (colorString.Length == 6) // #RRGGBB format
                    {
                        r = int.Parse(colorString.Substring(0, 2), System.Globalization.NumberStyles.HexNumber) / 255f;
                        g = int.Parse(colorString.Substring(2, 2), System.Globalization.NumberStyles.HexNumber) / 255f;
                        b = int.Parse(colorString.Substring(4, 2), System.Globalization.NumberStyles.HexNumber) / 255f;
                    }
                    else if (colorString.Length == 8) // #RRGGBBAA format
                    {
                        r = int.Parse(colorString.Substring(0, 2), System.Globalization.NumberStyles.HexNumber) / 255f;
                        g = int.Parse(colorString.Substring(2, 2), System.Globalization.NumberStyles.HexNumber) / 255f;
                        b = int.Parse(colorString.Substring(4, 2), System.Globalization.NumberStyles.HexNumber) / 255f;
                        a = int.Parse(colorString.Substring(6, 2), System.Globalization.NumberStyles.HexNumber) / 255f;
                    }
                    else
                    {
                        Debug.LogError($"Invalid hex color format. Expected #RRGGBB or #RRGGBBAA");
                        return Color.white;
                    }
                    return new Color(r, g, b, a);
                }
                catch (Exception e)
                {
                    Debug.LogError($"Error parsing hex color string: {e.Message}");
                    return Color.white;
                }
            }
            else
            {
                // Existing r,g,b,a format handling
                try
                {
                    string[] components = colorString.Split(',');
                    if (components.Length == 4)
                    {
                        float r = float.Parse(components[0], System.Globalization.CultureInfo.InvariantCulture);
                        float g = float.Parse(components[1], System.Globalization.CultureInfo.InvariantCulture);
                        float b = float.Parse(components[2], System.Globalization.CultureInfo.InvariantCulture);
                        float a = float.Parse(components[3], System.Globalization.CultureInfo.InvariantCulture);
                        if (r < 0 || r > 1 || g < 0 || g > 1 || b < 0 || b > 1 || a < 0 || a > 1)
                        {
                            Debug.LogError("Color values must be between 0 and 1");
                            return Color.white;
                        }
                        return new Color(r, g, b, a);
                    }
                    else
                    {
                        Debug.LogError($"Invalid color string format. Expected format: 'r,g,b,a' or '#RRGGBB' or '#RRGGBBAA'");
                        return Color.white;
                    }
                }
                catch (Exception e)
                {
                    Debug.LogError($"Error parsing color string: {e.Message}");
                    return Color.white;
                }
            }
        }
    }
}
