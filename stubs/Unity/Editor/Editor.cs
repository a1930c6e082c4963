// Stand-in for Unity's editor assembly (UnityEditor): nothing of it is called; the type lets editor scripts' `using UnityEditor` resolve.
namespace UnityEditor
{
    public class Editor : UnityEngine.ScriptableObject { }
}
