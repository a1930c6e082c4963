/*
 * Declares an empty editor-side class that has no members or behavior yet.
 */
using UnityEditor;
using UnityEngine;

namespace Elrenex.Unity.Addressable.Editor
{
    public class Menu
    {
    }
}
