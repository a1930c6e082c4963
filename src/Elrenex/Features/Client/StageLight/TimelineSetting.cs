using System;
using System.Collections.Generic;
using UnityEngine;

namespace Elrenex.Features.Client.StageLight
{
    [Serializable]
    /// <summary>
    /// Represents a configuration model for timeline-based lighting effects
    /// within the lighting system. Stores settings related to grouped lighting behaviors
    /// including motion, color, and intensity effects in a timeline context.
    /// </summary>
    public class TimelineSetting
    {
        /// <summary>
        /// Key used by TimelineData to find this group's entry; at most one entry per name is added
        /// through TimelineData.
        /// </summary>
        public string groupName;
        /// <summary>
        /// One entry per AddEffect call for this group, in the order they were added.
        /// </summary>
        public List<EffectTriggerData> effectTriggerDatas = new();
        public List<EffectSettings> defaultSettings = new List<EffectSettings>();
        /// <summary>
        /// A parameterless constructor is kept so the serializer can create an empty instance.
        /// </summary>
        public TimelineSetting()
        {

        }

        /// <summary>
        /// Starts the group with one trigger entry taken from the group's current effects.
        /// </summary>
        public TimelineSetting(string groupName, AbstractLightGroup abstractLightGroup)
        {
            this.groupName = groupName;
            effectTriggerDatas.Add(new EffectTriggerData(abstractLightGroup));
            // Holds the group's DefaultSettings list as returned; it is not passed through Clone.
            defaultSettings = abstractLightGroup.DefaultSettings;
        }
    }

    [Serializable]
    /// <summary>
    /// Represents data configuration for applying effects in a timeline-based lighting system.
    /// Contains references to motion, color, and intensity effect modes that are used to control
    /// the behavior of light beams in response to timeline triggers.
    /// </summary>
    public class EffectTriggerData
    {
        /// <summary>
        /// SerializeReference keeps the concrete Mode subclass when serialized, so the subclass
        /// fields survive a reload.
        /// </summary>
        [SerializeReference] public Mode modeMotion;
        [SerializeReference] public Mode modeColor;
        [SerializeReference] public Mode modeIntensity;
        [SerializeReference] public Mode vfx;
        /// <summary>
        /// Parameterless constructor for deserialization; it leaves all modes null.
        /// </summary>
        public EffectTriggerData()
        {

        }
        /// <summary>
        /// Records the group's current motion, color, intensity and VFX effects, then clones their
        /// settings.
        /// </summary>
        public EffectTriggerData(AbstractLightGroup abstractLightGroup)
        {
            modeMotion = new ModeMotion(abstractLightGroup);
            modeColor = new ModeColor(abstractLightGroup);
            modeIntensity = new ModeIntensity(abstractLightGroup);
            vfx = new ModeVfx(abstractLightGroup);
            // Must run after the modes are built, because each Mode constructor stores the group's
            // current settings asset, and cloning lets later edits to this entry leave that asset
            // alone.
            CloneSettingsIfNeeded();
        }

        /// <summary>
        /// Clone all setting.
        /// </summary>
        private void CloneSettingsIfNeeded()
        {
            // A mode whose group returned no settings keeps a null asset and is skipped.
            if (this.modeMotion?.settingsAsset != null)
            {
                this.modeMotion.settingsAsset = this.modeMotion.settingsAsset.Clone();
            }

            if (this.modeColor?.settingsAsset != null)
            {
                this.modeColor.settingsAsset = this.modeColor.settingsAsset.Clone();
            }

            if (this.modeIntensity?.settingsAsset != null)
            {
                this.modeIntensity.settingsAsset = this.modeIntensity.settingsAsset.Clone();
            }

            if (this.vfx?.settingsAsset != null)
            {
                this.vfx.settingsAsset = this.vfx.settingsAsset.Clone();
            }
        }
    }

    /// <summary>
    /// Base for the four effect channels; each subclass fills settingsAsset from the group in its
    /// constructor.
    /// </summary>
    [Serializable]
    public abstract class Mode
    {
        /// <summary>
        /// Settings used for applying effects in a timeline-based lighting system.
        /// </summary>
        public EffectSettings settingsAsset;
        /// <summary>
        /// Protected and not marked for serialization, so it is only set on instances built with a
        /// group, not on deserialized ones.
        /// </summary>
        protected AbstractLightGroup abstractLightGroup;
        public Mode()
        {

        }
        public Mode(AbstractLightGroup abstractLightGroup)
        {
            this.abstractLightGroup = abstractLightGroup;
        }
    }

    /// <summary>
    /// Represents data and configuration settings for motion effect in the timeline-based lighting system.
    /// Inherits from `Mode` and specialize in storing motion effect parameters.
    /// </summary>
    [Serializable]
    public class ModeMotion : Mode
    {
        public MotionEffectType motionEffect;
        public ModeMotion()
        {

        }
        /// <summary>
        /// Records the group's current motion effect type and its settings asset.
        /// </summary>
        public ModeMotion(AbstractLightGroup abstractLightGroup): base(abstractLightGroup)
        {
            motionEffect = abstractLightGroup.CurrentMotionEffect;
            settingsAsset = abstractLightGroup.GetCurrentMotionSettings();
        }
    }

    /// <summary>
    /// Represents a mode of interaction or configuration in the timeline-based lighting system
    /// where colors are the primary attribute being controlled. Inherits from the `Mode` class,
    /// adding support for color effect specifications and settings.
    /// </summary>
    [Serializable]
    public class ModeColor : Mode
    {
        public ColorEffectType colorEffect;
        public ModeColor()
        {

        }

        /// <summary>
        /// Records the group's current color effect type and its settings asset.
        /// </summary>
        public ModeColor(AbstractLightGroup abstractLightGroup) : base(abstractLightGroup)
        {
            colorEffect = abstractLightGroup.CurrentColorEffect;
            settingsAsset = abstractLightGroup.GetCurrentColorSettings();
        }
    }

    /// <summary>
    /// Represents the mode for controlling intensity-based effects in a timeline-based lighting system.
    /// It extends the `Mode` class, providing data and behavior for managing light beam intensity effects.
    /// </summary>
    [Serializable]
    public class ModeIntensity : Mode
    {
        public IntensityEffectType intensityEffect;
        public ModeIntensity()
        {

        }

        /// <summary>
        /// Records the group's current intensity effect type and its settings asset.
        /// </summary>
        public ModeIntensity(AbstractLightGroup abstractLightGroup) : base(abstractLightGroup)
        {
            intensityEffect = abstractLightGroup.CurrentIntensityEffect;
            settingsAsset = abstractLightGroup.GetCurrentIntensitySettings();
        }
    }

    /// <summary>
    /// Represents a mode that encapsulates visual effects (VFX) as part of the timeline-based lighting system.
    /// It extends the `Mode` class to include functionalities and data related to VFX in the context of effect management.
    /// </summary>
    [Serializable]
    public class ModeVfx : Mode
    {
        public VfxEffectType vfxEffect;
        public ModeVfx()
        {

        }

        /// <summary>
        /// Records the group's current VFX effect type and its settings asset.
        /// </summary>
        public ModeVfx(AbstractLightGroup abstractLightGroup) : base(abstractLightGroup)
        {
            vfxEffect = abstractLightGroup.CurrentVFXEffect;
            settingsAsset = abstractLightGroup.GetCurrentVFXSettings();
        }
    }

    /// <summary>
    /// Represents a data structure for storing timeline-based lighting settings.
    /// Contains a list of individual timeline configurations that define lighting effects for grouped lights.
    /// </summary>
    [Serializable]
    public class TimelineData
    {
        /// <summary>
        /// Appends a trigger entry to the group's setting, or creates that setting when the name is
        /// new; only the first match is used.
        /// </summary>
        public void AddEffect(string groupName, AbstractLightGroup abstractLightGroup)
        {
            for (int i = 0; i < this.timelineSettings.Count; i++)
            {
                if (this.timelineSettings[i].groupName == groupName)
                {
                    this.timelineSettings[i].effectTriggerDatas.Add(new EffectTriggerData(abstractLightGroup));
                    return;
                }
            }

            // No match found: the new setting already holds one trigger entry and the group's
            // defaults.
            var timelineSetting = new TimelineSetting(groupName, abstractLightGroup);
            this.timelineSettings.Add(timelineSetting);
        }

        /// <summary>
        /// Replaces the defaults on the first matching group. A new group also gets one trigger
        /// entry, because the constructor always adds one.
        /// </summary>
        public void AddDefaultSetting(string groupName, AbstractLightGroup abstractLightGroup)
        {
            for (int i = 0; i < this.timelineSettings.Count; i++)
            {
                if (this.timelineSettings[i].groupName == groupName)
                {
                    this.timelineSettings[i].defaultSettings = abstractLightGroup.DefaultSettings;
                    return;
                }
            }

            var timelineSetting = new TimelineSetting(groupName, abstractLightGroup);
            this.timelineSettings.Add(timelineSetting);
        }

        /// <summary>
        /// Searched in list order by the methods above, so earlier entries win on duplicate names.
        /// </summary>
        public List<TimelineSetting> timelineSettings = new();
    }
}
