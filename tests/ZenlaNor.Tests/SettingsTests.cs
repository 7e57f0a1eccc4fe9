/*
 * Checks that JoystickConfigSerializer keeps every button field across a round trip, and that
 * empty or broken JSON yields the default layout rather than null. Also checks that
 * ExternalSyncPersistence writes and reads back the four OVR settings of GlobalRules. The assembly
 * attribute turns off parallel runs for the whole test project, whose tests share the GlobalRules
 * and OvrService singletons.
 */
using CrossCutting.Settings;
using Domain.Entities;
using Domain.Enums;
using Domain.Settings;
using SharpDX.DirectInput;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZenlaNor.Tests;

public class SettingsTests
{
    [Fact]
    public void JoystickConfigurationSurvivesARoundTrip()
    {
        var configuracao = new JoystickConfiguration();
        // Replaces a default button and clears another's offset, so both a changed value and a
        // null offset must survive.
        configuracao.Joystick2BodyRed = new Domain.Entities.Button(AthleteWinnerEnum.Red, HitEnum.Body, DeviceEnum.Judge2, JoystickOffset.Buttons4, 64);
        configuracao.Joystick3ExtraBlue.JoystickOffset = null;

        JoystickConfiguration lida = JoystickConfigSerializer.Desserializar(JoystickConfigSerializer.Serializar(configuracao))!;

        Assert.Equal(
            configuracao.Buttons.Select(b => (b.AthleteWinnerEnum, b.HitEnum, b.Joystick, b.JoystickOffset, b.Value)),
            lida.Buttons.Select(b => (b.AthleteWinnerEnum, b.HitEnum, b.Joystick, b.JoystickOffset, b.Value)));
    }

    [Theory]
    [InlineData("")]
    [InlineData("{ not json")]
    public void EmptyOrBrokenJsonGivesTheDefaults(string json)
    {
        // Broken or empty input still gives a full configuration, whose defaults are checked
        // below.
        JoystickConfiguration lida = JoystickConfigSerializer.Desserializar(json)!;

        Assert.Equal(JoystickOffset.Buttons0, lida.Joystick1PunchBlue.JoystickOffset);
        Assert.Equal(128, lida.Joystick1PunchBlue.Value);
        Assert.Equal(JoystickOffset.PointOfViewControllers0, lida.Joystick3BodyRed.JoystickOffset);
        Assert.Equal(DeviceEnum.Judge3, lida.Joystick3BodyRed.Joystick);
    }

    [Fact]
    public void OvrSettingsAreSavedAndLoadedBack()
    {
        // Gives the save a fresh temporary folder as config root.
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Directory.CreateTempSubdirectory().FullName);
        GlobalRules rules = GlobalRules.GetInstance();
        (rules.OvrHost, rules.OvrPorta, rules.OvrEquipamentoId, rules.OvrHabilitado) = ("localhost", 6100, "EQ-7", true);

        ExternalSyncPersistence.SaveToFile(rules);
        (rules.OvrHost, rules.OvrPorta, rules.OvrEquipamentoId, rules.OvrHabilitado) = ("outro", 1, "", false);
        ExternalSyncPersistence.LoadFromFile(rules);

        Assert.Equal(("localhost", 6100, "EQ-7", true), (rules.OvrHost, rules.OvrPorta, rules.OvrEquipamentoId, rules.OvrHabilitado));
    }
}
