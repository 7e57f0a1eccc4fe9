/*
 * Read-only label strings for a hardware test view and its reset action.
 */
namespace CrossCutting.Settings.Labels.Interfaces;

public interface ILabelsHardwareTest
{
    string HardwareTest { get; }
    string Reset { get; }
}
