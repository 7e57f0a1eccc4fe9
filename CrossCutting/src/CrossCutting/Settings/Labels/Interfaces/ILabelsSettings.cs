/*
 * Read-only strings for the settings screens, covering network and serial connection, sensor and
 * joystick setup, point values per scoring category, language choice, update checks, and save or
 * close actions. Each member is a get-only string, so an implementation must supply every one,
 * including status words such as connected and disconnected.
 */
namespace CrossCutting.Settings.Labels.Interfaces;

public interface ILabelsSettings
{
    string NetworkConfig { get; }
    string Connect { get; }
    string Port { get; }
    string BodySensors { get; }
    string HeadSensors { get; }
    string Head { get; }
    string Body { get; }
    string OldVersion { get; }
    string Rules { get; }
    string BodyPoints { get; }
    string BodyTechPoints { get; }
    string HeadPoints { get; }
    string HeadTechPoints { get; }
    string PunchPoints { get; }
    string Language { get; }
    /// <summary>
    /// The language names are only labels, so adding a language means adding another member here
    /// and in every implementation.
    /// </summary>
    string Portuguese { get; }
    string English { get; }
    string Spanish { get; }
    string Save { get; }
    string Close { get; }
    string SaveSuccessfully { get; }
    string ButtonPunch { get; }
    string ButtonBody { get; }
    string ButtonTech { get; }
    string CheckUpdate { get; }
    /// <summary>
    /// Update progress texts cover checking, available or not, downloading and error.
    /// </summary>
    string Checking { get; }
    string UpdateAvailable { get; }
    string NoUpdateAvailable { get; }
    string DownloadingUpdate { get; }
    string UpdateError { get; }
    string Sensor { get; }
    string ConnectionStatus { get; }
    string Connected { get; }
    string Disconnected { get; }
    string SensorStatus { get; }
    string SerialConnection { get; }
    string Sensors { get; }
    string ComPort { get; }
    string Disconnect { get; }
    string JudgeCount { get; }
    string JoystickConfig { get; }
    string JoystickHint { get; }
    string JoystickCapture { get; }
    string JoystickClear { get; }
    string JoystickWaiting { get; }
    string JoystickNotDetected { get; }
    string JoystickJudge { get; }
    string AthleteBlue { get; }
    string AthleteRed { get; }
}
