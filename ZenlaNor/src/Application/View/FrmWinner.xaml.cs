/*
 * Offers a choice of winner. The victory text comes from the configured language. Each button
 * stores its choice in SelectedWinner, sets DialogResult and closes the window, so callers read
 * SelectedWinner after ShowDialog returns.
 */
namespace Application.View
{
    using CrossCutting.Settings;
    using CrossCutting.Settings.Labels.Interfaces;
    using System.Windows;

    /// <summary>
    /// Winner selection window
    /// </summary>
    public partial class FrmWinner : Window
    {
        /// <summary>
        /// Blue or Red after a confirming button, None after cancel.
        /// </summary>
        public Domain.Enums.AthleteWinnerEnum SelectedWinner { get; private set; }

        public FrmWinner()
        {
            InitializeComponent();
            ConfiguraLabels();
        }

        public void ConfiguraLabels()
        {
            // Winner labels are looked up for the language held in GlobalRules; only lblVictory is
            // set from them.
            ILabelsWinner labels = CrossCutting.Settings.Language.GetInstance(GlobalRules.GetInstance().Language).GetLabelsWinner;
            lblVictory.Text = labels.Vitory;
        }

        public void ScaleLabels(float scale)
        {
            // Multiplies the current sizes, so two calls with 1.5 give 2.25 times the original.
            lblAthlete.FontSize *= scale;
            lblVictory.FontSize *= scale;      
        }

        private void BtnBlue_Click(object sender, RoutedEventArgs e)
        {
            SelectedWinner = Domain.Enums.AthleteWinnerEnum.Blue;
            DialogResult = true;
            Close();
        }

        private void BtnRed_Click(object sender, RoutedEventArgs e)
        {
            SelectedWinner = Domain.Enums.AthleteWinnerEnum.Red;
            DialogResult = true;
            Close();
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Cancel resets the choice to None and makes ShowDialog return false.
            SelectedWinner = Domain.Enums.AthleteWinnerEnum.None;
            DialogResult = false;
            Close();
        }
    }
}
