/*
 * Starts the WPF application with FrmManager as its main window. Before running, it installs two
 * error handlers so that exceptions on the UI dispatcher and elsewhere in the process both end in
 * a message box.
 */
using System;
using System.Windows;
using System.Windows.Threading;

namespace Application
{
    static class Program
    {
        /// <summary>
        /// WPF needs the entry thread to be a single-threaded apartment.
        /// </summary>
        [STAThread]
        static void Main()
        {
            var app = new System.Windows.Application();

            // Registrar handlers de erro
            app.DispatcherUnhandledException += App_DispatcherUnhandledException;
            AppDomain.CurrentDomain.UnhandledException += CurrentDomainOnUnhandledException;

            // Iniciar aplicação
            var mainForm = new Application.View.FrmManager();
            app.Run(mainForm);
        }

        /// <summary>
        /// This handler cannot stop the process from ending; it only shows the message first. When
        /// the thrown object is not an Exception, its own text is shown instead.
        /// </summary>
        private static void CurrentDomainOnUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            var exception = e.ExceptionObject as Exception;
            var errorMessage = exception?.ToString() ?? e.ExceptionObject?.ToString() ?? "Erro desconhecido";

            // Mostrar mensagem de erro
            try
            {
                System.Windows.MessageBox.Show($"Ocorreu um erro crítico e o aplicativo será encerrado:\n\n{exception?.Message ?? errorMessage}",
                    "Erro fatal", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            catch
            {
                // Se não conseguir mostrar a mensagem, apenas continua para fechar o app
            }
        }

        /// <summary>
        /// Marks every UI-thread exception as handled, so the application keeps running after the
        /// message. If showing the message box fails, that failure is ignored.
        /// </summary>
        private static void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            try
            {
                System.Windows.MessageBox.Show($"Ocorreu um erro inesperado:\n\n{e.Exception.Message}",
                    "Erro", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            catch { }

            // Marca a exceção como tratada
            e.Handled = true;
        }
    }
}
