// Stand-in for Unity's XR module devices (UnityEngine.XR.InputDevices): the connected devices are set by a run.
using System;
using System.Collections.Generic;

namespace UnityEngine.XR
{
    [Flags]
    public enum InputDeviceCharacteristics : uint
    {
        HardwareTracked = 1 << 0,
        Controller = 1 << 1,
    }

    public struct InputDevice
    {
        public InputDevice(string manufacturer, InputDeviceCharacteristics characteristics)
        {
            this.manufacturer = manufacturer;
            this.characteristics = characteristics;
        }

        public string manufacturer { get; }
        public InputDeviceCharacteristics characteristics { get; }
    }

    public static class InputDevices
    {
        private static readonly List<InputDevice> s_connected = new List<InputDevice>();

        /// <summary>The devices connected now (the headset's part: a run sets them).</summary>
        public static void SetConnected(params InputDevice[] devices)
        {
            lock (s_connected) { s_connected.Clear(); s_connected.AddRange(devices); }
        }

        /// <summary>Fills the list with the connected devices that have all the wanted characteristics.</summary>
        public static void GetDevicesWithCharacteristics(InputDeviceCharacteristics desiredCharacteristics, List<InputDevice> inputDevices)
        {
            inputDevices.Clear();
            lock (s_connected)
                foreach (var d in s_connected)
                    if ((d.characteristics & desiredCharacteristics) == desiredCharacteristics) inputDevices.Add(d);
        }
    }
}
