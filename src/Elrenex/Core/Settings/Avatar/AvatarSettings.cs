using System;
using UnityEngine;

namespace Elrenex.Core.Settings.Avatar
{
    /// <summary>
    /// Avatar preferences; no values are read or written yet.
    /// </summary>
    [Serializable]
    [CreateAssetMenu(fileName = "GlobalAvatarSettings", menuName = "TORREBEX_GLOBAL_SETTINGS/Avatar")]
    public class AvatarSettings : BaseSettings<AvatarSettings>
    {
    }
}
