/*
 * Portuguese texts for the ILabelsManager captions, returned by LabelsManagerFactory for
 * LanguageEnum.Portuguese and for any language it does not list. This makes this set the fallback.
 */
namespace CrossCutting.Settings.Labels.Portuguese;

using CrossCutting.Settings.Labels.Interfaces;

public class LabelsManagerPortuguese : ILabelsManager
{
    public string StartRound => "Iniciar Round";
    public string Pause => "Pausar / Continuar";
    /// <summary>
    /// Texts follow the Portuguese interface rather than the English word for word; Timeout here
    /// reads as resetting the time.
    /// </summary>
    public string Timeout => "Zerar Tempo";
    public string KyeShi => "Tempo Médico";
    public string MatchLog => "Logs";
    public string Scoreboard => "Alterar Placar";
    public string EndMatch => "Encerrar Luta";
    /// <summary>
    /// These use the ordinal indicator ª and other lines use accents, so the file must stay in a
    /// Unicode encoding.
    /// </summary>
    public string ExternalScreenOn => "2ª Tela - ABERTO";
    public string ExternalScreenOff => "2ª Tela - FECHADO";
    public string MatchManager => "Gerenciar Luta";
    public string HardwareTest => "Testar Hardware";
    public string Configuration => "Configurações";
    public string Potencia => "Potência";
    public string CheckUpdates => "Verificar atualização";
    public string Confirm => "Confirmar?";
    public string AddRedGamJeom => "Adicionar Gam-Jeom pro Vermelho?";
    public string AddBlueGamJeom => "Adicionar Gam-Jeom pro Azul";
    public string RemoveRedGamJeom => "Remover Gam-Jeom do Vermelho";
    public string RemoveBlueGamJeom => "Remover Gam-Jeom do Azul";
    public string NotConnected => "Não conectado";
    public string NotConfigured => "Não configurado";
    public string Connected => "Hardware Conectado";
    public string Configured => "Luta Configurada";
    public string Exit => "Deseja realmente sair?";
}
