/*
 * Declares the effect categories and the per-category kinds that the settings classes report
 * through their overrides, plus a strategy interface whose Execute takes a deltaTime value.
 */
using System;
using UnityEngine;
using VLB;

namespace Elrenex.Features.Client.StageLight
{
    public interface IEffectStrategy
    {
        void Execute(float deltaTime);
    }

    /// <summary>
    /// EffectType picks the category; a settings class then names its specific kind through the
    /// matching enum, such as MotionEffectType or VfxEffectType.
    /// </summary>
    public enum EffectType
    {
        None,
        MotionEffectType,
        ColorEffectType,
        IntensityEffectType,
        VfxEffectType
    }

    [Serializable]
    public enum VfxEffectType
    {
        None,
        VFX_Simultaneous,
        VFX_Wave
    }

    [Serializable]
    public enum MotionEffectType
    {
        None,
        LaserCone,
        LaserFan,
        Wave,
        Rotate,
        Circle_Rotate,
        PingPong,
        ScannerSweep,
        ScannerPulse,
        ScannerRotate,
    }

    [Serializable]
    public enum ShapeBeamType
    {
        None,
        Normal,
        LaserRay,
        LaserScanner,
    }

    [Serializable]
    public enum ColorEffectType
    {
        None,
        StaticColor,
        RandomPerBeam,
        PingPongColor
    }
}
