/*
 * Portuguese settings texts for sensors, serial port, scoring rules, language, updates and
 * joystick judges. LabelsSettingsFactory returns this set for Portuguese and for any language it
 * does not list.
 */
namespace CrossCutting.Settings.Labels.Portuguese;

using CrossCutting.Settings.Labels.Interfaces;

public class LabelsSettingsPortuguese : ILabelsSettings
{

    /// <summary>
    /// Captions need not mirror the English ones; NetworkConfig reads here as device configuration.
    /// </summary>
    public string NetworkConfig => "Config. de Dispositivos";
    public string Connect => "Conectar";
    public string Port => "Porta";
    public string BodySensors => "Sensor de Tronco";
    public string HeadSensors => "Sensor de Capacete";


    public string Head => "Capacete";
    public string Body => "Tronco";

    /// <summary>
    /// Phrased as an action, to use the old version, where English has only a noun phrase.
    /// </summary>
    public string OldVersion => "Usar Versão Antiga";


    public string Rules => "Regras";
    public string BodyPoints => "Pontos no tronco";
    public string BodyTechPoints => "Adicional tronco";
    public string HeadPoints => "Pontos na cabeça";
    public string HeadTechPoints => "Adicional cabeça";
    public string PunchPoints => "Pontos de Soco";
    public string Language => "Idioma";
    /// <summary>
    /// Each language name is written in Portuguese, so the choices appear in the active UI
    /// language.
    /// </summary>
    public string Portuguese => "Português";
    public string English => "Inglês";
    public string Spanish => "Espanhol";

    public string Save => "Salvar";
    public string Close => "Fechar";
    public string SaveSuccessfully => "Salvo com sucesso";


    // Aliases
    public string ButtonPunch => "Soco";
    public string ButtonBody => "Tronco";
    /// <summary>
    /// Shorter than the Adicional tronco and Adicional cabeça point labels, matching the English
    /// Tech alias.
    /// </summary>
    public string ButtonTech => "Adicional";

    // Update Section
    public string CheckUpdate => "Verificar Atualização";
    public string Checking => "Verificando...";
    public string UpdateAvailable => "Atualização Disponível";
    public string NoUpdateAvailable => "Nenhuma Atualização Disponível";
    public string DownloadingUpdate => "Baixando Atualização...";
    public string UpdateError => "Erro na Atualização";

    // New Toggle Labels
    public string Sensor => "Sensor";
    public string ConnectionStatus => "Status da Conexão";
    public string Connected => "Conectado";
    public string Disconnected => "Desconectado";
    public string SensorStatus => "Status dos Sensores";

    // ComForm Labels
    public string SerialConnection => "CONEXÃO SERIAL";
    public string Sensors => "SENSORES";
    public string ComPort => "Porta COM";
    public string Disconnect => "DESCONECTAR";

    // Joystick
    public string JudgeCount => "Número de Juízes para Confirmar";
    public string JoystickConfig => "CONFIGURAÇÃO DE JOYSTICK";
    /// <summary>
    /// Names the Capturar button by its text, so JoystickCapture and this hint must change
    /// together.
    /// </summary>
    public string JoystickHint => "Clique em Capturar e acione o botão do controle do juiz.";
    public string JoystickCapture => "Capturar";
    public string JoystickClear => "Limpar";
    public string JoystickWaiting => "Aguardando botão...";
    public string JoystickNotDetected => "Nenhum controle detectado";
    public string JoystickJudge => "Juiz";
    /// <summary>
    /// Same texts as Blue and Red in the match-manager set, kept here as separate members.
    /// </summary>
    public string AthleteBlue => "Azul";
    public string AthleteRed => "Vermelho";
}
