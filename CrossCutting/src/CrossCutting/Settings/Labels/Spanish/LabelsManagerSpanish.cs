/*
 * Provides the Spanish texts behind ILabelsManager. These cover the main control actions, the
 * window and menu names, the Gam-Jeom confirmation questions, the connection and configuration
 * status messages and the exit question. Each property returns a fixed string, so switching
 * language means choosing a different class and not changing these values.
 */
using CrossCutting.Settings.Labels.Interfaces;

namespace CrossCutting.Settings.Labels.Spanish
{
    public class LabelsManagerSpanish : ILabelsManager
    {
        public string StartRound => "Iniciar Round";
        public string Pause => "Pausa / Continuar";
        public string Timeout => "Tiempo Agotado";
        public string KyeShi => "Kye-Shi";
        public string MatchLog => "Registro de Combate";
        public string Scoreboard => "Marcador";
        public string EndMatch => "Terminar Combate";
        /// <summary>
        /// The on and off states return the same text, so this caption does not change when the
        /// external screen is turned on or off.
        /// </summary>
        public string ExternalScreenOn => "Pantalla Externa";
        public string ExternalScreenOff => "Pantalla Externa";
        public string MatchManager => "Gestor de Combate";
        public string HardwareTest => "Probar Hardware";
        public string Configuration => "Configuración";
        public string Potencia => "Potencia";
        public string CheckUpdates => "Actualizaciones";
        public string Confirm => "Confirmar?";
        public string AddRedGamJeom => "Agregar Gam-Jeom a Rojo?";
        public string AddBlueGamJeom => "Agregar Gam-Jeom a Azul?";
        public string RemoveRedGamJeom => "Eliminar Gam-Jeom de Rojo?";
        public string RemoveBlueGamJeom => "Eliminar Gam-Jeom de Azul?";
        /// <summary>
        /// These come in pairs: NotConnected and Connected for the hardware, and NotConfigured and
        /// Configured for the match.
        /// </summary>
        public string NotConnected => "No Conectado";
        public string NotConfigured => "No Configurado";
        public string Connected => "Hardware Conectado";
        public string Configured => "Combate Configurado";
        public string Exit => "Realmente desea salir?";
    }
}
