/*
 * Modal picker for one or two points: each point button stores 1 or 2 in PontosSelecionados and
 * closes with DialogResult true, and cancel stores null and closes with false. Callers must open
 * it with ShowDialog, because WPF throws when DialogResult is set on a window that is not shown
 * modally.
 */
using System.Windows;
using System.Windows.Controls;

namespace Application.View;

public partial class FrmGamJeomTardio : Window
{
    public int? PontosSelecionados { get; private set; }

    public FrmGamJeomTardio()
    {
        InitializeComponent();
    }

    private void Btn1Ponto_Click(object sender, RoutedEventArgs e)
    {
        PontosSelecionados = 1;
        DialogResult = true;
        Close();
    }

    private void Btn2Pontos_Click(object sender, RoutedEventArgs e)
    {
        PontosSelecionados = 2;
        DialogResult = true;
        Close();
    }

    private void BtnCancelar_Click(object sender, RoutedEventArgs e)
    {
        PontosSelecionados = null;
        DialogResult = false;
        Close();
    }
}
