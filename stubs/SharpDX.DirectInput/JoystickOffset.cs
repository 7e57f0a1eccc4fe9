// Stand-in for the SharpDX.DirectInput package (the judges' joystick device API), which is not served here.
// Only the members ZenlaNor calls. On Windows the real package can replace this project reference.
namespace SharpDX.DirectInput
{
    /// <summary>DirectInput's DIJOYSTATE byte offsets: the stored joystick configuration keeps these numbers.</summary>
    public enum JoystickOffset
    {
        PointOfViewControllers0 = 32,
        Buttons0 = 48,
        Buttons3 = 51,
        Buttons4 = 52,
        Buttons5 = 53
    }
}
