/*
 * Checks a web endpoint for a newer release of the running application and compares version
 * numbers. With the user's consent it downloads an installer to the temp folder, starts it
 * elevated and shuts the WPF application down. CheckAndPromptForUpdateAsync runs the flow through
 * CheckForUpdatesAsync, GetCurrentVersion, IsUpdateAvailable and DownloadAndInstallUpdateAsync.
 * One HttpClient, created in the constructor and released in Dispose, serves both the query and
 * the download. The silent flag hides status and query-error dialogs, but download errors are
 * always shown.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Text.Json;
using System.Windows;
using System.Threading.Tasks;
using Domain.Entities;
using CrossCutting.Settings;

namespace Service
{
    public class UpdateService : IDisposable
    {
        private readonly HttpClient _httpClient;
        private const string API_URL = "https://api2.updates.example/programa?nome=OblaBex";

        /// <summary>
        /// Set to true just before shutdown begins for an installer; being static, it can be read
        /// without an instance.
        /// </summary>
        public static bool RequestClose { get; set; }

        public UpdateService()
        {
            _httpClient = new HttpClient();
        }

        /// <summary>
        /// Verifica se há atualizações disponíveis no WebService
        /// </summary>
        public async Task<UpdateResponseModel> CheckForUpdatesAsync(bool silencioso = false)
        {
            try
            {
                string json = await _httpClient.GetStringAsync(API_URL);
                // Case-insensitive matching lets lowercase JSON keys bind to properties such as
                // Data and Versao.
                var options = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };
                return JsonSerializer.Deserialize<UpdateResponseModel>(json, options);
            }
            catch (Exception ex)
            {
                if (!silencioso)
                {
                    var labelsSettings = Language.GetInstance(GlobalRules.GetInstance().Language).GetLabelsSettings;
                    MessageBox.Show(labelsSettings.UpdateError + ": " + ex.Message, labelsSettings.UpdateError, MessageBoxButton.OK, MessageBoxImage.Error);
                }
                // Any failure, whether network, HTTP status or malformed JSON, yields null, which
                // callers read as "could not check".
                return null;
            }
        }

        /// <summary>
        /// Obtém a versão atual da aplicação
        /// </summary>
        public string GetCurrentVersion()
        {
            // The entry assembly can be null when called from unmanaged code, so this library's
            // own assembly is the fallback.
            var version = System.Reflection.Assembly.GetEntryAssembly()?.GetName().Version 
                ?? System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
            return version?.ToString() ?? "1.0.0";
        }

        /// <summary>
        /// Verifica se há uma nova versão disponível
        /// </summary>
        public bool IsUpdateAvailable(string latestVersion, string currentVersion)
        {
            try
            {
                // System.Version compares component by component, so "1.2.0" is newer than "1.2":
                // the missing build number counts as -1, which is below 0.
                var latest = new Version(latestVersion);
                var current = new Version(currentVersion);
                return latest > current;
            }
            catch
            {
                // Null or malformed version strings make the constructor throw, and that is
                // reported as no update.
                return false;
            }
        }

        /// <summary>
        /// Faz o download do executável e abre o instalador, fechando o aplicativo
        /// </summary>
        /// <param name="downloadUrl">URL do executável</param>
        /// <param name="fileName">Nome do arquivo para salvar</param>
        /// <returns>True se iniciou a instalação</returns>
        public async Task<bool> DownloadAndInstallUpdateAsync(string downloadUrl, string fileName = "ZenlaNor_Update.exe")
        {
            try
            {
                // A "-" from the service counts as no download available.
                if (string.IsNullOrEmpty(downloadUrl) || downloadUrl == "-")
                {
                    MessageBox.Show("URL de download não disponível.", "Aviso", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return false;
                }

                // The name is fixed, so each download overwrites the previous one
                // (FileMode.Create).
                string tempPath = Path.Combine(Path.GetTempPath(), fileName);

                // Download do arquivo
                using (var response = await _httpClient.GetAsync(downloadUrl))
                {
                    // A non-success status throws here, before any file is created, and is
                    // reported by the catch below.
                    response.EnsureSuccessStatusCode();
                    
                    // The using block closes the file before it is executed, so the installer is
                    // not locked by this process.
                    using (var fileStream = new FileStream(tempPath, FileMode.Create))
                    {
                        await response.Content.CopyToAsync(fileStream);
                    }
                }

                // Inicia o instalador com privilégios de administrador
                var psi = new ProcessStartInfo
                {
                    FileName = tempPath,
                    UseShellExecute = true,
                    Verb = "runas" // Solicita privilégios de administrador
                };
                // The "runas" verb only elevates with UseShellExecute set. If the user declines
                // the prompt, Process.Start throws, and the catch keeps the application open.
                Process.Start(psi);
                
                // Fecha o aplicativo atual para a instalação acontecer
                RequestClose = true;
                // Shutting down releases the application's files so the installer can replace
                // them.
                Application.Current.Shutdown(); 
                
                return true;
            }
            catch (Exception ex)
            {
                var labelsSettings = Language.GetInstance(GlobalRules.GetInstance().Language).GetLabelsSettings;
                MessageBox.Show(labelsSettings.UpdateError + ": " + ex.Message, labelsSettings.UpdateError, MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
        }

        /// <summary>
        /// Verifica se há atualização e pergunta ao usuário se deseja baixar e instalar
        /// </summary>
        public async Task CheckAndPromptForUpdateAsync(bool silencioso = false)
        {
            var labels = Language.GetInstance(GlobalRules.GetInstance().Language).GetLabelsSettings;
            var response = await CheckForUpdatesAsync(silencioso);
            
            // Covers both a failed query (null) and a reply without a Data section.
            if (response?.Data == null)
            {
                if (!silencioso)
                    MessageBox.Show("Não foi possível verificar atualizações.", "Aviso", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            var currentVersion = GetCurrentVersion();
            var latestVersion = response.Data.Versao;

            if (!IsUpdateAvailable(latestVersion, currentVersion))
            {
                if (!silencioso)
                    MessageBox.Show($"Você já possui a versão mais recente ({currentVersion}).", labels.NoUpdateAvailable, MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            var message = $"Nova versão disponível: {latestVersion}\n" +
                          $"Versão atual: {currentVersion}\n" +
                          $"Data da versão: {response.Data.DataVersao:dd/MM/yyyy}\n\n" +
                          "Deseja baixar e instalar a atualização agora?";

            if (MessageBox.Show(message, labels.UpdateAvailable, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                // The result is not checked because the download method reports its own errors.
                await DownloadAndInstallUpdateAsync(response.Data.Url, "ZenlaNor_Update.exe");
            }
        }

        public void Dispose()
        {
            _httpClient?.Dispose();
        }
    }
}
