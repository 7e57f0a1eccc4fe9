/*
 * Maps each of three judge devices to the controller input for every scoring action: six Button
 * entries per hit type (punch, extra BodyTech, body) across blue and red. The constructor fills
 * defaults, AplicarDe takes over another configuration's mappings, and Buttons exposes them as one
 * list. JoystickConfigSerializer converts instances to and from JSON, and Buttons is left out of
 * that JSON.
 */
using System.Text.Json.Serialization;

namespace Domain.Entities;

public class JoystickConfiguration
{
    public int Id { get; set; }

    public Button Joystick1PunchBlue { get; set; }
    public Button Joystick2PunchBlue { get; set; }
    public Button Joystick3PunchBlue { get; set; }
    public Button Joystick1PunchRed { get; set; }
    public Button Joystick2PunchRed { get; set; }
    public Button Joystick3PunchRed { get; set; }

    public Button Joystick1ExtraBlue { get; set; }
    public Button Joystick2ExtraBlue { get; set; }
    public Button Joystick3ExtraBlue { get; set; }
    public Button Joystick1ExtraRed { get; set; }
    public Button Joystick2ExtraRed { get; set; }
    public Button Joystick3ExtraRed { get; set; }

    public Button Joystick1BodyBlue { get; set; }
    public Button Joystick2BodyBlue { get; set; }
    public Button Joystick3BodyBlue { get; set; }
    public Button Joystick1BodyRed { get; set; }
    public Button Joystick2BodyRed { get; set; }
    public Button Joystick3BodyRed { get; set; }

    /// <summary>
    /// JsonIgnore keeps this computed list out of JSON, since it only repeats the eighteen
    /// properties above. A new list is built on every read, in punch, extra, body order with blue
    /// before red, so adding to it changes no mapping; any null property appears as a null entry.
    /// </summary>
    [JsonIgnore]
    public virtual List<Button> Buttons =>
         new() { Joystick1PunchBlue, Joystick2PunchBlue, Joystick3PunchBlue, Joystick1PunchRed, Joystick2PunchRed, Joystick3PunchRed,
                  Joystick1ExtraBlue, Joystick2ExtraBlue, Joystick3ExtraBlue, Joystick1ExtraRed, Joystick2ExtraRed, Joystick3ExtraRed,
                  Joystick1BodyBlue, Joystick2BodyBlue, Joystick3BodyBlue, Joystick1BodyRed, Joystick2BodyRed, Joystick3BodyRed };

    /// <summary>
    /// All three judges get the same default input per action and are told apart only by their
    /// DeviceEnum. Red punch and red body both use PointOfViewControllers0 and differ only by
    /// Value, 18000 versus 0, so the offset alone cannot tell them apart. Every button-type default
    /// carries the value 128: Buttons0 for blue punch, Buttons5 and Buttons4 for blue and red
    /// extra, and Buttons3 for blue body.
    /// </summary>
    public JoystickConfiguration()
    {
        Joystick1PunchBlue = new Button(Enums.AthleteWinnerEnum.Blue, Enums.HitEnum.Punch, Enums.DeviceEnum.Judge1, SharpDX.DirectInput.JoystickOffset.Buttons0, 128);
        Joystick2PunchBlue = new Button(Enums.AthleteWinnerEnum.Blue, Enums.HitEnum.Punch, Enums.DeviceEnum.Judge2, SharpDX.DirectInput.JoystickOffset.Buttons0, 128);
        Joystick3PunchBlue = new Button(Enums.AthleteWinnerEnum.Blue, Enums.HitEnum.Punch, Enums.DeviceEnum.Judge3, SharpDX.DirectInput.JoystickOffset.Buttons0, 128);

        Joystick1PunchRed = new Button(Enums.AthleteWinnerEnum.Red, Enums.HitEnum.Punch, Enums.DeviceEnum.Judge1, SharpDX.DirectInput.JoystickOffset.PointOfViewControllers0, 18000);
        Joystick2PunchRed = new Button(Enums.AthleteWinnerEnum.Red, Enums.HitEnum.Punch, Enums.DeviceEnum.Judge2, SharpDX.DirectInput.JoystickOffset.PointOfViewControllers0, 18000);
        Joystick3PunchRed = new Button(Enums.AthleteWinnerEnum.Red, Enums.HitEnum.Punch, Enums.DeviceEnum.Judge3, SharpDX.DirectInput.JoystickOffset.PointOfViewControllers0, 18000);

        Joystick1ExtraBlue = new Button(Enums.AthleteWinnerEnum.Blue, Enums.HitEnum.BodyTech, Enums.DeviceEnum.Judge1, SharpDX.DirectInput.JoystickOffset.Buttons5, 128);
        Joystick2ExtraBlue = new Button(Enums.AthleteWinnerEnum.Blue, Enums.HitEnum.BodyTech, Enums.DeviceEnum.Judge2, SharpDX.DirectInput.JoystickOffset.Buttons5, 128);
        Joystick3ExtraBlue = new Button(Enums.AthleteWinnerEnum.Blue, Enums.HitEnum.BodyTech, Enums.DeviceEnum.Judge3, SharpDX.DirectInput.JoystickOffset.Buttons5, 128);

        Joystick1ExtraRed = new Button(Enums.AthleteWinnerEnum.Red, Enums.HitEnum.BodyTech, Enums.DeviceEnum.Judge1, SharpDX.DirectInput.JoystickOffset.Buttons4, 128);
        Joystick2ExtraRed = new Button(Enums.AthleteWinnerEnum.Red, Enums.HitEnum.BodyTech, Enums.DeviceEnum.Judge2, SharpDX.DirectInput.JoystickOffset.Buttons4, 128);
        Joystick3ExtraRed = new Button(Enums.AthleteWinnerEnum.Red, Enums.HitEnum.BodyTech, Enums.DeviceEnum.Judge3, SharpDX.DirectInput.JoystickOffset.Buttons4, 128);

        Joystick1BodyBlue = new Button(Enums.AthleteWinnerEnum.Blue, Enums.HitEnum.Body, Enums.DeviceEnum.Judge1, SharpDX.DirectInput.JoystickOffset.Buttons3, 128);
        Joystick2BodyBlue = new Button(Enums.AthleteWinnerEnum.Blue, Enums.HitEnum.Body, Enums.DeviceEnum.Judge2, SharpDX.DirectInput.JoystickOffset.Buttons3, 128);
        Joystick3BodyBlue = new Button(Enums.AthleteWinnerEnum.Blue, Enums.HitEnum.Body, Enums.DeviceEnum.Judge3, SharpDX.DirectInput.JoystickOffset.Buttons3, 128);

        Joystick1BodyRed = new Button(Enums.AthleteWinnerEnum.Red, Enums.HitEnum.Body, Enums.DeviceEnum.Judge1, SharpDX.DirectInput.JoystickOffset.PointOfViewControllers0, 0);
        Joystick2BodyRed = new Button(Enums.AthleteWinnerEnum.Red, Enums.HitEnum.Body, Enums.DeviceEnum.Judge2, SharpDX.DirectInput.JoystickOffset.PointOfViewControllers0, 0);
        Joystick3BodyRed = new Button(Enums.AthleteWinnerEnum.Red, Enums.HitEnum.Body, Enums.DeviceEnum.Judge3, SharpDX.DirectInput.JoystickOffset.PointOfViewControllers0, 0);
    }

    /// <summary>
    /// A null source leaves the current mappings unchanged. Otherwise each Button reference is
    /// copied as it is, including nulls, so both configurations then share the same Button objects
    /// and editing a Button through one changes it in the other. Id is not copied.
    /// </summary>
    public void AplicarDe(JoystickConfiguration origem)
    {
        if (origem == null) return;
        Joystick1PunchBlue = origem.Joystick1PunchBlue;
        Joystick2PunchBlue = origem.Joystick2PunchBlue;
        Joystick3PunchBlue = origem.Joystick3PunchBlue;

        Joystick1PunchRed = origem.Joystick1PunchRed;
        Joystick2PunchRed = origem.Joystick2PunchRed;
        Joystick3PunchRed = origem.Joystick3PunchRed;

        Joystick1ExtraBlue = origem.Joystick1ExtraBlue;
        Joystick2ExtraBlue = origem.Joystick2ExtraBlue;
        Joystick3ExtraBlue = origem.Joystick3ExtraBlue;

        Joystick1ExtraRed = origem.Joystick1ExtraRed;
        Joystick2ExtraRed = origem.Joystick2ExtraRed;
        Joystick3ExtraRed = origem.Joystick3ExtraRed;

        Joystick1BodyBlue = origem.Joystick1BodyBlue;
        Joystick2BodyBlue = origem.Joystick2BodyBlue;
        Joystick3BodyBlue = origem.Joystick3BodyBlue;

        Joystick1BodyRed = origem.Joystick1BodyRed;
        Joystick2BodyRed = origem.Joystick2BodyRed;
        Joystick3BodyRed = origem.Joystick3BodyRed;
    }
}
