/*
 * Provides the Spanish texts for ILabelsHardwareTest, the test caption and the reset action.
 */
using CrossCutting.Settings.Labels.Interfaces;

namespace CrossCutting.Settings.Labels.Spanish
{
    public class LabelsHardwareTestSpanish : ILabelsHardwareTest
    {
        public string HardwareTest => "Probar Hardware";
        public string Reset => "Reiniciar";
    }
}
