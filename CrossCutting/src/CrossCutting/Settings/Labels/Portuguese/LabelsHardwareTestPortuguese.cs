/*
 * Provides the Portuguese texts for ILabelsHardwareTest, the test caption and the reset action.
 */
using CrossCutting.Settings.Labels.Interfaces;

namespace CrossCutting.Settings.Labels.Portuguese
{
    public class LabelsHardwareTestPortuguese : ILabelsHardwareTest
    {
        public string HardwareTest => "Testar Hardware";
        public string Reset => "Reiniciar";
    }
}
