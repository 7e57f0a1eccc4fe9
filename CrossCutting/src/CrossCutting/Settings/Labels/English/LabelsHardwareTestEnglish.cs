/*
 * English hardware-test captions, returned by LabelsHardwareTestFactory for English.
 */
namespace CrossCutting.Settings.Labels.English;

using CrossCutting.Settings.Labels.Interfaces;

public class LabelsHardwareTestEnglish : ILabelsHardwareTest
{
    public string HardwareTest => "Hardware Test";
    public string Reset => "Reset";
}
