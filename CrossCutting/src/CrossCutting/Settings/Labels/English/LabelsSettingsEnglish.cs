/*
 * English texts for the settings screens (sensors and serial port, scoring rules, language,
 * updates and joystick judges), returned by LabelsSettingsFactory for LanguageEnum.English, each
 * as a constant literal.
 */
namespace CrossCutting.Settings.Labels.English;

using CrossCutting.Settings.Labels.Interfaces;

public class LabelsSettingsEnglish : ILabelsSettings
{

    public string NetworkConfig => "Network Config";
    public string Connect => "connect";
    public string Port => "Port";
    public string BodySensors => "Body Sensors";
    public string HeadSensors => "Head Sensors";

    public string Head => "Head";
    public string Body => "Body";
    public string OldVersion => "Old Version";


    public string Rules => "Rules";
    public string BodyPoints => "Body Points";
    public string BodyTechPoints => "Body Tech. Points";
    public string HeadPoints => "Head";
    public string HeadTechPoints => "Head Tech. Points";
    public string PunchPoints => "Punch Points";
    public string Language => "Language";
    /// <summary>
    /// Language names are written in English here, so every choice appears in the active UI
    /// language rather than in its own.
    /// </summary>
    public string Portuguese => "Portuguese";
    public string English => "English";
    public string Spanish => "Spanish";
    public string Save => "Save";
    public string Close => "Close";
    public string SaveSuccessfully => "Save Successfully";

    // Aliases
    public string ButtonPunch => "Punch";
    /// <summary>
    /// ButtonBody repeats Body's text but is a separate member, so the two can be changed
    /// independently.
    /// </summary>
    public string ButtonBody => "Body";
    public string ButtonTech => "Tech";

    // Update Section
    public string CheckUpdate => "Check Update";
    /// <summary>
    /// Checking and DownloadingUpdate end in an ellipsis to read as operations still running.
    /// </summary>
    public string Checking => "Checking...";
    public string UpdateAvailable => "Update Available";
    public string NoUpdateAvailable => "No Update Available";
    public string DownloadingUpdate => "Downloading Update...";
    public string UpdateError => "Update Error";

    // New Toggle Labels
    public string Sensor => "Sensor";
    public string ConnectionStatus => "Connection Status";
    public string Connected => "Connected";
    public string Disconnected => "Disconnected";
    public string SensorStatus => "Sensor Status";

    // ComForm Labels
    public string SerialConnection => "SERIAL CONNECTION";
    public string Sensors => "SENSORS";
    public string ComPort => "COM Port";
    public string Disconnect => "DISCONNECT";

    // Joystick
    public string JudgeCount => "Number of Judges to Confirm";
    public string JoystickConfig => "JOYSTICK CONFIGURATION";
    /// <summary>
    /// The hint names the Capture button by its text, so any change to JoystickCapture needs the
    /// same change here.
    /// </summary>
    public string JoystickHint => "Click Capture and press the judge's controller button.";
    public string JoystickCapture => "Capture";
    public string JoystickClear => "Clear";
    public string JoystickWaiting => "Waiting for button...";
    public string JoystickNotDetected => "No controller detected";
    public string JoystickJudge => "Judge";
    /// <summary>
    /// AthleteBlue and AthleteRed repeat the Blue and Red texts of other label sets, as members of
    /// this interface.
    /// </summary>
    public string AthleteBlue => "Blue";
    public string AthleteRed => "Red";
}
