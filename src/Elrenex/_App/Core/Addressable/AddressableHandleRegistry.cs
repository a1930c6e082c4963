/*
 * Groups Addressables operation handles by catalog alias so they can be released together. Loads
 * retain their handles as they complete. ReleaseAlias or ReleaseAll later passes each still-valid
 * handle to Addressables.Release and then forgets the group. All state is one static dictionary
 * shared by every caller.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace Elrenex._App.Core.Addressable
{
    public static class AddressableHandleRegistry
    {
        /// <summary>
        /// Maps each alias to its retained handles in retain order. An alias key exists only while
        /// at least one handle has been retained under it.
        /// </summary>
        private static readonly Dictionary<string, List<AsyncOperationHandle>> HandlesByAlias =
            new Dictionary<string, List<AsyncOperationHandle>>();

        public static void Retain<T>(string catalogAlias, AsyncOperationHandle<T> handle)
        {
            Retain(catalogAlias, (AsyncOperationHandle)handle);
        }

        public static void Retain(string catalogAlias, AsyncOperationHandle handle)
        {
            // Invalid handles are dropped before the lookup, so no empty list is ever created for
            // an alias.
            if (!handle.IsValid())
            {
                return;
            }

            if (!HandlesByAlias.TryGetValue(catalogAlias, out var handles))
            {
                handles = new List<AsyncOperationHandle>();
                HandlesByAlias[catalogAlias] = handles;
            }

            // The same handle retained twice is stored twice and is released once per entry.
            handles.Add(handle);
        }

        public static void ReleaseAlias(string catalogAlias)
        {
            if (!HandlesByAlias.TryGetValue(catalogAlias, out var handles))
            {
                return;
            }

            var released = 0;
            foreach (var handle in handles)
            {
                // Handles that have already become invalid are skipped and are not counted in the
                // logged total.
                if (!handle.IsValid())
                {
                    continue;
                }

                Addressables.Release(handle);
                released++;
            }

            // The alias is removed even when none of its handles were still valid.
            HandlesByAlias.Remove(catalogAlias);
            Debug.Log($"[AddressableHandleRegistry] Released alias={catalogAlias} handles={released}");
        }

        public static void ReleaseAll()
        {
            var released = 0;
            foreach (var handles in HandlesByAlias.Values)
            {
                foreach (var handle in handles)
                {
                    if (!handle.IsValid())
                    {
                        continue;
                    }

                    Addressables.Release(handle);
                    released++;
                }
            }

            HandlesByAlias.Clear();
            Debug.Log($"[AddressableHandleRegistry] ReleaseAll released={released}");
        }
    }
}
