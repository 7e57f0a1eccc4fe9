using System;
using SharpDX.DirectInput;

namespace Application.Joysticks.Events
{
    /// <summary>
    /// Botão ou direcional acionado no joystick de um juiz.
    /// </summary>
    public class ActionEventArgs : EventArgs
    {
        /// <summary>Instância do joystick (juiz 1..3).</summary>
        public int Instance { get; }
        public JoystickUpdate JoystickState { get; }

        public ActionEventArgs(int instance, JoystickUpdate joystickState)
        {
            Instance = instance;
            JoystickState = joystickState;
        }
    }
}
