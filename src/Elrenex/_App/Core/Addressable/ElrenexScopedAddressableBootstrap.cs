/*
 * Before the first scene loads, creates a persistent ScopedAddressableLoader object and hands it
 * an ElrenexScopedAddressableLoaderConfig, so the loader resolves catalogs through the Elrenex
 * registry resolver. Nothing is created if a loader singleton already exists.
 */
using System.Reflection;
using Elrenex.Unity.Addressable;
using Elrenex.Shared.Utils;
using UnityEngine;

namespace Elrenex._App.Core.Addressable
{
    internal static class ElrenexScopedAddressableBootstrap
    {
        private const string ConfigFieldName = "config";

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        private static void Bootstrap()
        {
            if (SingletonMonoBehaviour<ScopedAddressableLoader>.IsExistInstance())
            {
                return;
            }

            var managerObject = new GameObject("[Singleton] ScopedAddressableLoader");
            // Marked persistent so the loader and its config survive scene changes.
            Object.DontDestroyOnLoad(managerObject);
            var config = managerObject.AddComponent<ElrenexScopedAddressableLoaderConfig>();
            var loader = managerObject.AddComponent<ScopedAddressableLoader>();

            // 上流を直接触らず、reflection で private field 'config' にセットする。
            var configField = typeof(ScopedAddressableLoader).GetField(ConfigFieldName, BindingFlags.Instance | BindingFlags.NonPublic);
            // Without the field, the loader is left without this config and only an error is
            // logged.
            if (configField == null)
            {
                Debug.LogError("[ElrenexScopedAddressableBootstrap] ScopedAddressableLoader has no private field 'config'. Elrenex.Unity.Addressable package layout may have changed; ScopedAddressableLoader will fail to initialize.");
                return;
            }

            configField.SetValue(loader, config);
        }
    }
}
