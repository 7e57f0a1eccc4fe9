/*
 * Carries one received reading: an integer Value, the DeviceEnum it came from, a Battery figure
 * and an Obs text.
 */
using Domain.Enums;

namespace CrossCutting.Settings
{
    public class FrameRecept
    {
        
        public int Value { get; set; }
        public DeviceEnum Device { get; set; }
        public int Battery { get; set; }
        public string Obs { get; set; }
    }
}
