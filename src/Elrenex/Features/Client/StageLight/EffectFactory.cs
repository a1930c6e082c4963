/*
 * Builds light effects by name. A single lazily created instance keeps a table from string keys to
 * constructors, filled once when the instance is made, and each request runs the matching
 * constructor to return a new, unshared effect object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Elrenex.Features.Client.StageLight
{
    public class EffectFactory
    {
        private static EffectFactory _instance;

        /// <summary>
        /// The instance is created on first read and reused for every later call.
        /// </summary>
        public static EffectFactory Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new EffectFactory();
                }

                return _instance;
            }
        }

        /// <summary>
        /// Keys use the default ordinal, case-sensitive string comparison, so "wave" does not match
        /// "Wave"; assigning an existing key replaces its constructor.
        /// </summary>
        private readonly Dictionary<string, Func<ILightEffect>> _factories =
            new Dictionary<string, Func<ILightEffect>>();

        private EffectFactory()
        {
            RegisterFactories();
        }

        private void RegisterFactories()
        {
            _factories["Wave"] = () => new WaveEffect();
            _factories["PingPong"] = () => new PingPongEffect();
            _factories["Rotate"] = () => new RotateEffect();
            _factories["CircleRotate"] = () => new CircleRotateEffect();

            _factories["Cone"] = () => new ConeEffect();
            _factories["Fan"] = () => new FanEffect();

            _factories["ScannerSweep"] = () => new ScannerSweepEffect();
            _factories["ScannerPulse"] = () => new ScannerPulseEffect();
            _factories["ScannerRotate"] = () => new ScannerRotateEffect();

            _factories["StaticColor"] = () => new StaticColorEffect();
            _factories["RandomPerBeam"] = () => new RandomPerBeamEffect();
            _factories["PingPongColor"] = () => new PingPongColorEffect();

            _factories["SpectrumBased"] = () => new SpectrumBasedIntensityEffect();
            _factories["PingPongIntensity"] = () => new PingPongIntensityEffect();
            _factories["AlternatingBeams"] = () => new AlternatingBeamsEffect();

            _factories["WaveIntensity"] = () => new WaveIntensityEffect();

            // VFX эффекты
            _factories["VFX_Simultaneous"] = () => new VFXSimultaneousEffect();
            _factories["VFX_Wave"] = () => new VFXWaveEffect();
        }

        /// <summary>
        /// Returns a new effect on each call. An unregistered name logs an error and returns null,
        /// so callers must check the result; a null name throws from the dictionary lookup.
        /// </summary>
        public ILightEffect CreateEffect(string type)
        {
            if (_factories.TryGetValue(type, out var factory))
            {
                return factory();
            }

            Debug.LogError("Unknown effect type: " + type);
            return null;
        }
    }
}
