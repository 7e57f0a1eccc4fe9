// File: src/CrossCutting/Settings/Labels/Portuguese/LabelsMatchManagerPortuguese.cs
namespace CrossCutting.Settings.Labels.Portuguese;

using CrossCutting.Settings.Labels.Interfaces;

/// <summary>
/// Portuguese implementation of ILabelsMatchManager. LabelsMatchManagerFactory returns it for
/// Portuguese and for any unlisted language, so it must implement every member the interface
/// declares.
/// </summary>
public class LabelsMatchManagerPortuguese : ILabelsMatchManager
{
    public string Rounds => "Rounds";
    public string RoundTime => "Tempo de Luta";
    public string KyeShiTime => "Tempo Médico";
    public string RestTime => "Intervalo";
    public string GoldenRoundTime => "Golden Round";
    public string DifferentialScore => "Diferença de Pontos";
    public string MaxGamJeom => "Gam-Jeom Máximo";
    public string VictoryBy => "Vitória por";
    public string BodyLevel => "Calibragem Tronco";
    public string HeadLevel => "Calibragem Capacete";
    public string BlueAthlete => "Atleta Azul";
    public string RedAthlete => "Atleta Vermelho";
    public string Blue => "Azul";
    public string Red => "Vermelho";
    public string Save => "Salvar";
    /// <summary>
    /// The member name must match the interface exactly, prefix included, even though it is the
    /// only member in this class styled this way.
    /// </summary>
    public string lblMatchNumber => "Nº Luta";

    // New Manager Labels
    public string ManageFights => "Gerenciar Lutas";
    public string SelectFight => "Selecionar Luta";
    public string NewFight => "Nova Luta";
    public string Edit => "Editar";
    public string Delete => "Excluir";
    public string Cancel => "Cancelar";
    public string Select => "Selecionar";
    public string BlueSigla => "Sigla Azul";
    public string RedSigla => "Sigla Vermelha";
    public string FightNumber => "Número";
    public string AddRow => "Adicionar Linha";
    public string ReorderByFightNumber => "Reordenar por Nº";

    // Titles
    public string FightManagerTitle => "Gerenciar Lutas";
    public string FightSelectorTitle => "Selecionar Luta";

    // Messages
    public string FillRequiredFields => "Preencha todos os campos obrigatórios.";
    public string SelectFightToEdit => "Selecione uma luta para editar.";
    public string SelectFightToDelete => "Selecione uma luta para excluir.";
    public string ConfirmDelete => "Tem certeza que deseja excluir esta luta?";
    public string FightDeletedSuccess => "Luta excluída com sucesso!";
    public string FightSavedSuccess => "Luta salva com sucesso!";
    public string SelectOneFight => "Selecione uma luta.";

    // Errors
    public string ErrorLoadingFights => "Erro ao carregar lutas: {0}";
    public string ErrorSavingFight => "Erro ao salvar luta: {0}";
    public string ErrorDeletingFight => "Erro ao excluir luta: {0}";
    
    /// <summary>
    /// The leading emoji matches the English ClearAll, and the display font must include it.
    /// </summary>
    public string ClearAll => "🧹 Limpar Tudo";
    public string ConfirmClearAll => "Tem certeza que deseja excluir todas as lutas? Esta ação não pode ser desfeita.";
    public string AllFightsClearedSuccess => "Todas as lutas foram excluídas com sucesso!";
    /// <summary>
    /// Formatted like the error texts above, with one argument for {0}.
    /// </summary>
    public string ErrorClearingFights => "Erro ao limpar lutas: {0}";
}
