/*
 * Provides the Spanish texts behind ILabelsSettings. These cover the network and serial
 * connection, the sensor levels, the point rules, the language choice, saving, update checks,
 * sensor status, the judge count and joystick capture. Each property returns a fixed string,
 * grouped by the commented sections.
 */
using CrossCutting.Settings.Labels.Interfaces;

namespace CrossCutting.Settings.Labels.Spanish
{
    public class LabelsSettingsSpanish : ILabelsSettings
    {
        public string NetworkConfig => "Configuración de Red";
        public string Connect => "Conectar";
        public string Port => "Puerto";
        /// <summary>
        /// BodySensors and HeadSensors are the section headings, and Head and Body are the shorter
        /// captions inside them.
        /// </summary>
        public string BodySensors => "Sensores de Tronco";
        public string HeadSensors => "Sensores de Cabeza";
        public string Head => "Cabeza";
        public string Body => "Cuerpo";
        /// <summary>
        /// This is the caption for the setting held in GlobalRules.OldVersion.
        /// </summary>
        public string OldVersion => "Usar Versión Anterior";
        public string Rules => "Reglas";
        public string BodyPoints => "Puntos en Cuerpo";
        public string BodyTechPoints => "Puntos Técnicos en Cuerpo";
        public string HeadPoints => "Puntos en Cabeza";
        public string HeadTechPoints => "Puntos Técnicos en Cabeza";
        public string PunchPoints => "Puntos por Puño";
        public string Language => "Idioma";
        public string Portuguese => "Portugués";
        public string English => "Inglés";
        public string Spanish => "Español";
        public string Save => "Guardar";
        public string Close => "Cerrar";
        public string SaveSuccessfully => "Guardado correctamente";
        /// <summary>
        /// ButtonBody repeats the text of Body, but it is a separate member that can be changed on
        /// its own.
        /// </summary>
        public string ButtonPunch => "Puñetazo";
        public string ButtonBody => "Cuerpo";
        public string ButtonTech => "Técnico";

        // Update
        public string CheckUpdate => "Verificar Actualización";
        /// <summary>
        /// Checking and DownloadingUpdate end with an ellipsis to show work in progress. The other
        /// update texts report the result.
        /// </summary>
        public string Checking => "Verificando...";
        public string UpdateAvailable => "Actualización Disponible";
        public string NoUpdateAvailable => "No Hay Actualizaciones";
        public string DownloadingUpdate => "Descargando Actualización...";
        public string UpdateError => "Error de Actualización";

        // Sensor
        public string Sensor => "Sensor";
        public string ConnectionStatus => "Estado de Conexión";
        public string Connected => "Conectado";
        public string Disconnected => "Desconectado";
        public string SensorStatus => "Estado de Sensores";
        /// <summary>
        /// These three captions and Disconnect are in upper case, unlike the other connection
        /// texts.
        /// </summary>
        public string SerialConnection => "CONEXIÓN SERIAL";
        public string Sensors => "SENSORES";
        public string ComPort => "Puerto COM";
        public string Disconnect => "DESCONECTAR";
        /// <summary>
        /// This is the caption for the value stored in GlobalRules.JudgesCountToConfirm.
        /// </summary>
        public string JudgeCount => "Número de Jueces para Confirmar";

        // Joystick
        public string JoystickConfig => "CONFIGURACIÓN DE JOYSTICK";
        /// <summary>
        /// This tells the user to press Capture first and then the judge's controller button, in
        /// that order.
        /// </summary>
        public string JoystickHint => "Haga clic en Capturar y presione el botón del control del juez.";
        public string JoystickCapture => "Capturar";
        public string JoystickClear => "Limpiar";
        public string JoystickWaiting => "Esperando botón...";
        public string JoystickNotDetected => "Ningún control detectado";
        public string JoystickJudge => "Juez";
        /// <summary>
        /// These repeat the plain corner colour names under joystick-specific members.
        /// </summary>
        public string AthleteBlue => "Azul";
        public string AthleteRed => "Rojo";
    }
}
