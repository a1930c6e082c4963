/*
 * Converts between timeline seconds and pixels at a shared scale. It also holds a static list of
 * types that can be looked up by their full name.
 */
using System;
using System.Collections.Generic;

namespace Elrenex.Shared.Utils
{
    //timeline의 초당 픽셀값을 확인하기 위해 Class 생성
    public class SvTimelineUtil
    {
        public static int SecPxFactor = 5;

        private static List<Type> _exposableComponents = new List<Type>();
        /// <summary>
        /// With SecPxFactor at 5, 2 seconds map to 10 pixels, and 10 pixels map back to 2 seconds.
        /// </summary>
        public static float Sec2Pos(float secs) { return secs * SecPxFactor; } // seconds to pixel
        public static float Pos2Sec(float px) { return px / SecPxFactor; }   // pixel to seconds

        public static List<Type> ExposableComponents { get { return _exposableComponents; } }

        public static Type ResolveExposableType(string typeFullName)
        {
            foreach (var t in ExposableComponents)
            {
                if (t.FullName == typeFullName)
                    return t;
            }
            return null;
        }
    }
}
