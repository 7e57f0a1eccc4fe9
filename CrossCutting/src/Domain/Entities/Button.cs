/*
 * Maps one judge input to a scoring action: which corner, which hit type and which device, plus an
 * optional DirectInput offset and the value that offset must report.
 */
using Domain.Enums;
using SharpDX.DirectInput;

namespace Domain.Entities;

public class Button
{
    public AthleteWinnerEnum AthleteWinnerEnum { get; set; }
    public HitEnum HitEnum { get; set; }
    public JoystickOffset? JoystickOffset { get; set; }
    public int? Value { get; set; }
    public DeviceEnum Joystick { get; set; }

    public Button(AthleteWinnerEnum athleteWinnerEnum, HitEnum hitEnum, DeviceEnum joystick, JoystickOffset? joystickOffset = null, int? value = null)
    {
        AthleteWinnerEnum = athleteWinnerEnum;
        HitEnum = hitEnum;
        Joystick = joystick;
        JoystickOffset = joystickOffset;
        Value = value;
    }
}
