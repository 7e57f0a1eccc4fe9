/*
 * Provides the Spanish texts behind ILabelsMatchManager. These cover the match settings fields,
 * the athlete and corner names and the fight list actions. They also include the validation,
 * confirmation, success and error messages used when fights are loaded, saved, deleted or cleared.
 * The error messages hold a {0} slot that the caller must fill.
 */
using CrossCutting.Settings.Labels.Interfaces;

namespace CrossCutting.Settings.Labels.Spanish
{
    public class LabelsMatchManagerSpanish : ILabelsMatchManager
    {
        public string Rounds => "Rounds";
        public string RoundTime => "Tiempo de Round";
        public string KyeShiTime => "Tiempo Médico";
        public string RestTime => "Descanso";
        public string GoldenRoundTime => "Round de Oro";
        public string DifferentialScore => "Diferencia de Puntos";
        public string MaxGamJeom => "Gam-Jeom Máximo";
        public string VictoryBy => "Victoria por";
        public string BodyLevel => "Nivel del Chaleco";
        public string HeadLevel => "Nivel del Casco";
        public string BlueAthlete => "Atleta Azul";
        public string RedAthlete => "Atleta Rojo";
        public string Blue => "Azul";
        public string Red => "Rojo";
        public string Save => "Guardar";
        /// <summary>
        /// This member keeps its lbl prefix unlike its siblings, so any renaming has to happen in
        /// the interface and in every language class together.
        /// </summary>
        public string lblMatchNumber => "Nº Combate";
        public string ManageFights => "Gestionar Combates";
        public string SelectFight => "Seleccionar Combate";
        public string NewFight => "Nuevo Combate";
        public string Edit => "Editar";
        public string Delete => "Eliminar";
        public string Cancel => "Cancelar";
        public string Select => "Seleccionar";
        public string BlueSigla => "Sigla Azul";
        public string RedSigla => "Sigla Roja";
        public string FightNumber => "Número";
        public string AddRow => "Agregar Fila";
        public string ReorderByFightNumber => "Reordenar por Nº";
        /// <summary>
        /// FightManagerTitle and FightSelectorTitle repeat the texts of ManageFights and
        /// SelectFight, but they are separate members and can be changed on their own.
        /// </summary>
        public string FightManagerTitle => "Gestionar Combates";
        public string FightSelectorTitle => "Seleccionar Combate";
        public string FillRequiredFields => "Complete todos los campos obligatorios.";
        public string SelectFightToEdit => "Seleccione un combate para editar.";
        public string SelectFightToDelete => "Seleccione un combate para eliminar.";
        public string ConfirmDelete => "¿Está seguro de que desea eliminar este combate?";
        public string FightDeletedSuccess => "¡Combate eliminado con éxito!";
        public string FightSavedSuccess => "¡Combate guardado con éxito!";
        public string SelectOneFight => "Seleccione un combate.";
        /// <summary>
        /// The {0} items are composite format slots. For example, string.Format(ErrorLoadingFights,
        /// "timeout") yields "Error al cargar combates: timeout". Passing the string without
        /// formatting shows the literal braces.
        /// </summary>
        public string ErrorLoadingFights => "Error al cargar combates: {0}";
        public string ErrorSavingFight => "Error al guardar combate: {0}";
        public string ErrorDeletingFight => "Error al eliminar combate: {0}";

        // Clear All
        public string ClearAll => "🧹 Limpiar Todo";
        /// <summary>
        /// ClearAll above starts with an emoji, which shows only if the UI font can draw it. This
        /// confirmation warns that the action cannot be undone.
        /// </summary>
        public string ConfirmClearAll => "¿Está seguro de que desea eliminar todos los combates? Esta acción no se puede deshacer.";
        public string AllFightsClearedSuccess => "¡Todos los combates eliminados con éxito!";
        /// <summary>
        /// This takes the same {0} error slot as the other error messages.
        /// </summary>
        public string ErrorClearingFights => "Error al limpiar combates: {0}";
    }
}
