/*
 * Opens the device at a 1-based position among the attached devices, joysticks first and then
 * gamepads. A 10 ms DispatcherTimer polls its buffered input and raises Action once per update,
 * tagged with the instance number. With no device at that position the constructor returns early,
 * so no timer starts and Action never fires; Parar still works because it null-checks the timer
 * and the joystick.
 */
using System;
using System.Linq;
using System.Windows.Threading;
using Application.Joysticks.Events;
using SharpDX.DirectInput;

namespace Application.Joysticks
{
    /// <summary>
    /// Lê o joystick de um juiz pelo DirectInput: a instância 1..3 é o 1º..3º joystick ou gamepad conectado.
    /// O DispatcherTimer faz os handlers de Action rodarem na thread da interface.
    /// </summary>
    public class ControllerEngine
    {
        private readonly int _instance;
        private readonly DirectInput _directInput;
        private readonly Joystick _joystick;
        private readonly DispatcherTimer _timer;

        public event EventHandler<ActionEventArgs> Action;

        public ControllerEngine(int instance)
        {
            _instance = instance;
            _directInput = new DirectInput();

            DeviceInstance device = _directInput.GetDevices(DeviceType.Joystick, DeviceEnumerationFlags.AttachedOnly)
                .Concat(_directInput.GetDevices(DeviceType.Gamepad, DeviceEnumerationFlags.AttachedOnly))
                .ElementAtOrDefault(instance - 1);
            if (device == null)
                return;

            _joystick = new Joystick(_directInput, device.InstanceGuid);
            // DirectInput needs the buffer size set before Acquire; up to 128 updates can queue
            // between two polls.
            _joystick.Properties.BufferSize = 128;
            _joystick.Acquire();

            _timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(10) };
            _timer.Tick += Timer_Tick;
            _timer.Start();
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            _joystick.Poll();
            foreach (JoystickUpdate update in _joystick.GetBufferedData())
                Action?.Invoke(this, new ActionEventArgs(_instance, update));
        }

        public void Parar()
        {
            _timer?.Stop();
            _joystick?.Unacquire();
            _joystick?.Dispose();
            _directInput.Dispose();
        }
    }
}
