/*
 * Input sources numbered 1 to 7; the default value 0 matches no named device.
 */
namespace Domain.Enums;

public enum DeviceEnum
{
    BlueBody = 1,
    RedBody = 2,
    BlueHead = 3,
    RedHead = 4,
    Judge1 = 5,
    Judge2 = 6,
    Judge3 = 7
}
