// Stand-in for the SharpDX.DirectInput package: see JoystickOffset.cs.
// A device is not rebuilt here: DirectInput reports no joystick attached, so ControllerEngine idles.
using System;
using System.Collections.Generic;

namespace SharpDX.DirectInput
{
    public enum DeviceType
    {
        Joystick,
        Gamepad
    }

    public enum DeviceEnumerationFlags
    {
        AttachedOnly
    }

    public class DeviceInstance
    {
        public Guid InstanceGuid { get; set; }
    }

    public class DirectInput : IDisposable
    {
        /// <summary>
        /// Empty for any type and flags; SharpDX lists the attached devices.
        /// </summary>
        public IList<DeviceInstance> GetDevices(DeviceType deviceType, DeviceEnumerationFlags flags) => new List<DeviceInstance>();

        public void Dispose()
        {
        }
    }

    public class DeviceProperties
    {
        public int BufferSize { get; set; }
    }

    public class Joystick : IDisposable
    {
        public Joystick(DirectInput directInput, Guid deviceGuid)
        {
            // Always throws; SharpDX opens the device by its GUID.
            throw new ArgumentException("No joystick is attached.", nameof(deviceGuid));
        }

        public DeviceProperties Properties { get; } = new DeviceProperties();

        public void Acquire()
        {
        }

        public void Poll()
        {
        }

        public JoystickUpdate[] GetBufferedData() => Array.Empty<JoystickUpdate>();

        public void Unacquire()
        {
        }

        public void Dispose()
        {
        }
    }

    public struct JoystickUpdate
    {
        public JoystickOffset Offset { get; set; }
        public int Value { get; set; }
    }
}
