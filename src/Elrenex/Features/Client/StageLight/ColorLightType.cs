using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Events;
using VLB;
using Newtonsoft.Json.Linq;

namespace Elrenex.Features.Client.StageLight
{
    /// <summary>
    /// Common contract for light effects: apply to a group, then update, adjust parameters or
    /// transition.
    /// </summary>
    public interface ILightEffect
    {
        void ApplyEffect(ILightGroup lightGroup);
        void UpdateEffect();
        void SetParameters(object parameters);
        /// <summary>
        /// All arguments are optional: a zero duration, ShapeBeamType.None and no simulation.
        /// </summary>
        void TriggerTransition(float duration = 0f, ShapeBeamType shapeBeamType = ShapeBeamType.None, bool startSimulation = false);
    }

    /// <summary>
    /// Defines an interface for groups of light beams with color management capabilities.
    /// A Light Group is a collection of volumetric light beams that can be managed
    /// as a single unit, with functionality for setting colors and applying effects.
    /// </summary>
    public interface ILightGroup
    {
        /// <summary>
        /// Group-wide intensity value.
        /// </summary>
        float Intensity { get; set; }
        /// <summary>
        /// Initializes the light group by setting up its dependencies, light beams, and other components.
        /// </summary>
        /// <param name="timelineSetting">
        /// Optional parameters to configure the behavior of the light group during initialization.
        /// </param>
        /// <param name="fieldProperties"></param>
        Task Initialize(TimelineSetting timelineSetting = null, List<FieldPropertiesLightBeamConfig> fieldProperties = null);

        /// <summary>
        /// Update the intensity for all lights.
        /// </summary>
        /// <param name="intensity"></param>
        void UpdateIntensityLights(float intensity = 0);
        /// <summary>
        /// Sets the same color for all beams in the light group.
        /// This method changes the color of all volumetric light beams at once.
        /// </summary>
        /// <param name="color">The color to apply to all beams in the group</param>
        void SetColorAllBeams(Color color);

        /// <summary>
        /// Sets a specific color for a particular beam by its index.
        /// This method allows for individual beam color control within the group.
        /// </summary>
        /// <param name="index">The index of the beam to modify (0-based)</param>
        /// <param name="color">The new color to apply to the specified beam</param>
        void SetColorPerBeam(int index, Color color);
        /// <summary>
        /// Beams in index order, matching the index used by SetColorPerBeam and GetColorOfBeam.
        /// </summary>
        List<VolumetricLightBeamSD> GetBeams();
        string GetGoupName();
        /// <summary>
        /// None means the group is not mirrored.
        /// </summary>
        MirrorAxis GetMirrorAxis();
        Color GetColorOfBeam(int index);
    }

    /// <summary>
    /// Defines different strategies for alternating light beam groups.
    /// Each strategy produces a distinct visual effect when switching active groups.
    /// </summary>
    public enum GroupsLightEffectType
    {
        /// <summary>
        /// All drives every beam together; Alternating switches between groups of beams.
        /// </summary>
        All,
        Alternating
    }

    /// <summary>
    /// Defines mirror axis configurations for light beam groups.
    /// 
    /// <para><strong>Mirror Axis Effects on Light Beams:</strong></para>
    /// <list type="bullet">
    /// <item><description><strong>X-axis mirror:</strong> Mirrors light beams along the X-axis, creating left-right symmetrical reflection</description></item>
    /// <item><description><strong>Y-axis mirror:</strong> Mirrors light beams along the Y-axis, creating up-down symmetrical reflection</description></item>
    /// <item><description><strong>Z-axis mirror:</strong> Mirrors light beams along the Z-axis, creating front-back symmetrical reflection</description></item>
    /// </list>
    /// </summary>
    public enum MirrorAxis
    {
        None,
        X,
        Y,
        Z
    }

    /// <summary>
    /// Classification system for grouping light effects by their functional purpose.
    /// Provides logical categorization for organizing complex lighting sequences.
    /// </summary>
    public enum CategoriesGroupLight
    {
        None,
        SINGLE_LIGHT_GROUP,
        MULTI_LIGHT_GROUP,
        VFX_GROUP
    }
}
