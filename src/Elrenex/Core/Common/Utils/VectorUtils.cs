using UnityEngine;

namespace Elrenex.Core.Common.Utils
{
    public static class VectorUtils
    {
        /// <summary>
        /// Reads the vector as Euler angles in degrees (z, then x, then y, as Unity applies them).
        /// </summary>
        public static Quaternion ToQuaternion(this Vector3 eulerAngles)
        {
            return Quaternion.Euler(eulerAngles);
        }
    }
}
