// Stand-in for MTAssets' Skinned Mesh Combiner (an Asset Store component): merges the child meshes and reports the result.
using System;
using System.Linq;
using UnityEngine;

namespace MTAssets.SkinnedMeshCombiner
{
    public class SkinnedMeshCombiner : MonoBehaviour
    {
        public enum MergeMethod { OneMeshPerMaterial }

        public MergeMethod mergeMethod;

        public event Action<Mesh> GetMeshCombineComplete;

        /// <summary>Combines the meshes of the child skinned renderers; the result is reported on the next frame.</summary>
        public void CombineMeshes()
        {
            var combine = GetComponentsInChildren<SkinnedMeshRenderer>()
                .Where(r => r.sharedMesh != null)
                .Select(r => new CombineInstance { mesh = r.sharedMesh, transform = Matrix4x4.identity })
                .ToArray();
            var mesh = new Mesh();
            mesh.CombineMeshes(combine, true, true);
            StartCoroutine(Report(mesh));
        }

        System.Collections.IEnumerator Report(Mesh mesh)
        {
            yield return null;
            GetMeshCombineComplete?.Invoke(mesh);
        }
    }
}
