/*
 * Settings window that edits the app-wide GlobalRules singleton and the serial sensor connections.
 * It lets the user pick one of five SerialConnection instances, connects it on a background task
 * and, as an observer of that instance, refreshes the connection indicators when it reports
 * changes. Scoring rules, language, logo and joystick configuration are copied from the form into
 * GlobalRules and written to the first GlobalRules database row; OVR settings are saved to a file
 * through ExternalSyncPersistence and connected through OvrService. The joystick panel builds one
 * row per configured button, starts one ControllerEngine per judge when needed, and writes the
 * next captured input straight into the chosen button. The serial observer, the OVR state handler
 * and the capture engines are released in OnClosed.
 */
using Application.Joysticks;
using Application.Joysticks.Events;
using CrossCutting.Patterns.ObserverPattern;
using CrossCutting.Settings;
using CrossCutting.Settings.Labels.Interfaces;
using Data;
using Domain.Entities;
using Domain.Enums;
using Domain.Settings;
using Service;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Button = Domain.Entities.Button;

namespace Application.Views
{
    /// <summary>
    /// Lógica interna para FrmSettings.xaml
    /// </summary>
    public partial class FrmSettings : Window, IObserver
    {
        /// <summary>
        /// Full-colour sensor pictures, kept so the enable switches can swap between colour and a
        /// grayscale copy without reloading the resources; they stay null if loading fails.
        /// </summary>
        private BitmapSource? _blueBodyImage;
        private BitmapSource? _redBodyImage;
        private BitmapSource? _blueHeadImage;
        private BitmapSource? _redHeadImage;

        private bool _blueBodyIsConnected = false;
        private bool _redBodyIsConnected = false;
        private bool _blueHeadIsConnected = false;
        private bool _redHeadIsConnected = false;
        /// <summary>
        /// Zero-based index of the SerialConnection this window is bound to (0 to 4), matching
        /// cbxSensor.SelectedIndex; every serial call in the window goes through
        /// SerialConnection.GetInstance(_connection).
        /// </summary>
        private int _connection = 0;

        private List<Border>? ButtonPanels;
        private Dictionary<Border, Button>? DictonaryButtons;
        private Border? PanelSelected;

        // Captura do panel de computadores: engines dedicadas (independentes do ControladorPluggin, que
        // também é observer da SerialConnection). Slot "em captura" recebe o próximo botão pressionado
        // do seu juiz/dispositivo físico.
        private readonly Dictionary<int, ControllerEngine> _enginesCaptura = new();
        /// <summary>
        /// Maps each joystick Button to the TextBlock that shows its offset and value, so a capture
        /// or a clear can refresh just that row without rebuilding the panel.
        /// </summary>
        private readonly Dictionary<Button, TextBlock> _labelsPorBotao = new();
        /// <summary>
        /// The slot waiting for input, or null when nothing is being captured; only one slot can
        /// wait at a time.
        /// </summary>
        private Button? _slotEmCaptura;

        public FrmSettings()
        {
            // InitializeComponent must run first so the named controls exist before the Initialize
            // methods fill them; ConfiguraLabels runs last so localized texts are applied after
            // every list is populated.
            InitializeComponent(); 
            InitializeNetworkSettings();
            InitializeRules();
            InitializeOvr();
            ConfiguraLabels();
        }

        public void ConfiguraLabels()
        {
            // Labels come from the language currently stored in GlobalRules, so calling this again
            // after a language change re-translates the whole window.
            ILabelsSettings labels = CrossCutting.Settings.Language.GetInstance(GlobalRules.GetInstance().Language).GetLabelsSettings;

            lblSerialConnection.Text = labels.SerialConnection;
            lblSensor.Text = labels.Sensor + ":";
            lblComPort.Text = labels.ComPort + ":";
            bttnConnect.Content = labels.Connect;
            lblConnectionStatus.Text = labels.ConnectionStatus;
            lblSensorStatus.Text = labels.SensorStatus + ":";
            lblSensors.Text = labels.Sensors;
            swEnableBody.Content = labels.BodySensors.ToUpper();
            swEnableHead.Content = labels.HeadSensors.ToUpper();

            lblBodyPoints.Text = labels.BodyPoints;
            lblBodyTechPoints.Text = labels.BodyTechPoints;
            lblHeadPoints.Text = labels.HeadPoints;
            lblHeadTechPoints.Text = labels.HeadTechPoints;
            lblPunchPoints.Text = labels.PunchPoints;
            lblJudgeCount.Text = labels.JudgeCount;
            chkOldVersion.Content = labels.OldVersion;
            bttnSalvar.Content = labels.Save;
            bttnClose.Content = labels.Close;

            // The combo shows the localized name (Value) but its SelectedValue is the LanguageEnum
            // key, which is what CbxLanguage_SelectionChanged and BttnSalvar_Click read back.
            var languagesList = new Dictionary<LanguageEnum, string>
            {
                { LanguageEnum.Portuguese, labels.Portuguese },
                { LanguageEnum.Spanish, labels.Spanish },
                { LanguageEnum.English, labels.English }
            };
            cbxLanguage.ItemsSource = languagesList;
            cbxLanguage.DisplayMemberPath = "Value";
            cbxLanguage.SelectedValuePath = "Key";
            cbxLanguage.SelectedValue = GlobalRules.GetInstance().Language;

            // Re-running the status update here also re-translates the status texts (Connected,
            // Port) in the new language.
            if (SerialConnection.GetInstance(_connection).IsConnected)
                UpdateConnectionStatus(true, SerialConnection.GetInstance(_connection).Port);
            else
                UpdateConnectionStatus(false, 0);
        }

        #region "--------------------------------------- Comunications ---------------------------------------"
        public void InitializeNetworkSettings()
        {
            // Configurar sensor destino (Sensor 1 a 5)
            cbxSensor.ItemsSource = Enumerable.Range(1, 5).Select(x => $"Sensor {x}").ToList();
            // The five "Sensor N" entries map index 0 to 4 onto
            // SerialConnection.GetInstance(0..4); the port list built below has "AUTO" at index 0
            // followed by COM1 to COM40.
            cbxSensor.SelectedIndex = _connection;

            // Configurar portas disponíveis
            cbxPort.ItemsSource = Enumerable.Range(0, 41).Select(x => x > 0 ? $"COM{x}" : "AUTO").ToList();

            // Images start in grayscale; the UpdateEnable calls below switch them to colour when
            // the sensor's switches are on.
            LoadEquipmentImages();
            _blueBodyIsConnected = false;
            _redBodyIsConnected = false;
            _blueHeadIsConnected = false;
            _redHeadIsConnected = false;

            var conn = SerialConnection.GetInstance(_connection);
            swEnableHead.IsChecked = conn.HeadEnabled;
            swEnableBody.IsChecked = conn.BodyEnabled;

            // Called explicitly because assigning IsChecked the value it already has raises no
            // Checked/Unchecked event, so the pictures would otherwise keep their initial
            // grayscale state.
            UpdateEnableBody();
            UpdateEnableHead();

            if (conn.IsConnected)
            {
                // Selects the matching "COMn" string in the list; a port above 40 has no entry and
                // leaves the selection unchanged.
                cbxPort.SelectedItem = "COM" + conn.Port;
                UpdateConnectionStatus(true, conn.Port);
            }
            else
            {
                UpdateConnectionStatus(false, 0);
            }

            // Adicionar observer para atualizações
            SerialConnection.GetInstance(_connection).Attach(this);
        }

        /// <summary>
        /// Paints the indicator green (#4CAF50) or red (#F44336) and writes the localized status;
        /// the port text becomes, for example, "Port: COM3" for port 3, or "Port: -" when
        /// disconnected.
        /// </summary>
        private void UpdateConnectionStatus(bool isConnected, int port)
        {
            ILabelsSettings labels = CrossCutting.Settings.Language.GetInstance(GlobalRules.GetInstance().Language).GetLabelsSettings;

            if (isConnected)
            {
                statusIndicator.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#4CAF50"));
                txtStatus.Text = labels.Connected;
                txtPortStatus.Text = $"{labels.Port}: COM{port}";
                bttnConnect.Content = labels.Connect;
                // While connected the button is greyed out, so a second Connect cannot be started
                // on an open port from this screen.
                bttnConnect.IsEnabled = false; // Desabilitar botão quando conectado
            }
            else
            {
                statusIndicator.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#F44336"));
                txtStatus.Text = labels.Disconnected;
                txtPortStatus.Text = labels.Port + ": -";
                bttnConnect.Content = labels.Connect;
                bttnConnect.IsEnabled = true; // Habilitar botão quando desconectado
            }
        }

        /// <summary>
        /// async void because it is a WPF event handler; the Connect call runs on the thread pool
        /// so the window keeps responding while ports are probed.
        /// </summary>
        private async void BttnConnect_Click(object sender, RoutedEventArgs e)
        {
            // Só permite conectar se estiver desconectado
            if (!SerialConnection.GetInstance(_connection).IsConnected)
            {
                ILabelsSettings labels = CrossCutting.Settings.Language.GetInstance(GlobalRules.GetInstance().Language).GetLabelsSettings;

                // Null means the user chose "AUTO"; otherwise the number is taken from the item
                // text, for example "COM12" becomes 12.
                int? com = null;
                if (cbxPort.SelectedItem != null)
                {
                    var selectedItem = cbxPort.SelectedItem.ToString() ?? "";
                    if (selectedItem != "AUTO")
                        com = Convert.ToInt32(selectedItem.Replace("COM", ""));
                }

                // Disabled and relabelled "Checking" while the attempt runs, so repeated clicks
                // cannot start parallel connections.
                bttnConnect.IsEnabled = false;
                bttnConnect.Content = labels.Checking;

                await Task.Run(() =>
                {
                    // Connect returns the port it opened, or a value of 0 or less on failure; only
                    // a positive result is treated as connected.
                    int port = SerialConnection.GetInstance(_connection).Connect(com);
                    // The result is posted back to the UI thread, since controls cannot be touched
                    // from the thread-pool thread running Connect.
                    Dispatcher.BeginInvoke(() =>
                    {
                        if (port > 0)
                        {
                            // Reflects the actual port chosen, which matters when "AUTO" was
                            // selected and the connection picked a port itself.
                            cbxPort.SelectedItem = "COM" + port;
                            UpdateConnectionStatus(true, port);
                        }
                        else
                        {
                            UpdateConnectionStatus(false, 0);
                        }
                        bttnConnect.IsEnabled = true;
                    });
                });
            }
            // Se já estiver conectado, não faz nada
        }

        private void CbxPort_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cbxPort.SelectedItem != null)
            {
                // Any failure while parsing the port text or opening the database is caught and
                // ignored, so changing the port never shows an error.
                try
                {
                    string portString = cbxPort.SelectedItem.ToString() ?? "";
                    if (portString != "AUTO")
                    {
                        int selectedCom = Convert.ToInt32(portString.Replace("COM", ""));
                        // NÃO conectar automaticamente ao trocar de porta
                        // O usuário deve clicar em "Conectar" manualmente se desejar

                        using (BaseContext context = new BaseContext())
                        {
                            var globalRules = context.GlobalRules.FirstOrDefault();
                            if (globalRules != null)
                            {
                                context.SaveChanges();
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    // Ignorar erro de conversão
                }
            }
        }

        /// <summary>
        /// A negative index means no selection and is ignored.
        /// </summary>
        private void CbxSensor_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cbxSensor.SelectedIndex >= 0)
            {
                // Detach from the old instance before switching the index, otherwise this window
                // would keep receiving updates from a sensor it no longer shows and OnClosed would
                // only detach the new one.
                SerialConnection.GetInstance(_connection).Detach(this);
                _connection = cbxSensor.SelectedIndex;
                var targetSensor = SerialConnection.GetInstance(_connection);

                targetSensor.Attach(this);

                // The switches reflect the newly selected sensor's flags, so each of the five
                // sensors keeps its own body/head enablement.
                swEnableHead.IsChecked = targetSensor.HeadEnabled;
                swEnableBody.IsChecked = targetSensor.BodyEnabled;

                if (targetSensor.IsConnected)
                {
                    cbxPort.SelectedItem = "COM" + targetSensor.Port;
                    UpdateConnectionStatus(true, targetSensor.Port);
                }
                else
                {
                    UpdateConnectionStatus(false, 0);
                }

                // Passing null reuses the observer refresh to repaint the status and all five
                // indicators at once.
                Update(null);
            }
        }

        private void SwEnableBody_Changed(object sender, RoutedEventArgs e)
        {
            // Guard against calls during XAML initialization
            if (swEnableBody == null)
                return;

            // Pictures are refreshed first, then the choice is pushed to the selected sensor; an
            // indeterminate (null) IsChecked counts as disabled.
            UpdateEnableBody();
            SerialConnection.GetInstance(_connection).SetBodyEnabled(swEnableBody.IsChecked.GetValueOrDefault());
        }

        private void SwEnableHead_Changed(object sender, RoutedEventArgs e)
        {
            // Guard against calls during XAML initialization
            if (swEnableHead == null)
                return;

            // Same order as the body switch: refresh pictures, then store the head flag on the
            // current sensor, with null treated as false.
            UpdateEnableHead();
            SerialConnection.GetInstance(_connection).SetHeadEnabled(swEnableHead.IsChecked.GetValueOrDefault());
        }

        /// <summary>
        /// Enabled shows the stored colour images; any other state, including null, shows grayscale
        /// copies built on each call.
        /// </summary>
        private void UpdateEnableBody()
        {
            if (swEnableBody.IsChecked == true)
            {
                picBlueBody.Source = _blueBodyImage;
                picRedBody.Source = _redBodyImage;
            }
            else
            {
                picBlueBody.Source = ConvertToGrayscale(_blueBodyImage);
                picRedBody.Source = ConvertToGrayscale(_redBodyImage);
            }
        }

        private void UpdateEnableHead()
        {
            if (swEnableHead.IsChecked == true)
            {
                picBlueHead.Source = _blueHeadImage;
                picRedHead.Source = _redHeadImage;
            }
            else
            {
                picBlueHead.Source = ConvertToGrayscale(_blueHeadImage);
                picRedHead.Source = ConvertToGrayscale(_redHeadImage);
            }
        }

        /// <summary>
        /// Observer callback from the SerialConnection; the frame argument is not read, the call
        /// only triggers a refresh of the connection state.
        /// </summary>
        public void Update(FrameRecept? frameRecept)
        {
            // Atualizar indicadores de conexão em tempo real
            // Observer pattern para detectar mudanças de conexão/desconexão
            try
            {
                // Invoke marshals the refresh onto the UI thread and waits for it, because the
                // notification can come from the serial side rather than the dispatcher thread.
                Dispatcher.Invoke(() =>
                {
                    // Atualizar conexão da COM atual
                    var conn = SerialConnection.GetInstance(_connection);
                    if (conn.IsConnected)
                    {
                        UpdateConnectionStatus(true, conn.Port);
                    }
                    else
                    {
                        UpdateConnectionStatus(false, 0);
                    }

                    // Atualizar indicadores dos 5 sensores na UI de Computadores
                    UpdateSensorIndicators();
                });
            }
            catch
            {
                // Ignorar erros de atualização
            }
        }

        /// <summary>
        /// Checks all five SerialConnection instances regardless of which one is selected:
        /// connected sensors are green (#4CAF50) and the rest gray.
        /// </summary>
        private void UpdateSensorIndicators()
        {
            // Indicadores da aba Computadores
            var greenBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#4CAF50"));
            var grayBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("Gray"));

            // Atualizar indicador do sensor 1 (índice 0)
            sensor1.Background = SerialConnection.GetInstance(0).IsConnected ? greenBrush : grayBrush;
            // Atualizar indicador do sensor 2 (índice 1)
            sensor2.Background = SerialConnection.GetInstance(1).IsConnected ? greenBrush : grayBrush;
            // Atualizar indicador do sensor 3 (índice 2)
            sensor3.Background = SerialConnection.GetInstance(2).IsConnected ? greenBrush : grayBrush;
            // Atualizar indicador do sensor 4 (índice 3)
            sensor4.Background = SerialConnection.GetInstance(3).IsConnected ? greenBrush : grayBrush;
            // Atualizar indicador do sensor 5 (índice 4)
            sensor5.Background = SerialConnection.GetInstance(4).IsConnected ? greenBrush : grayBrush;
        }

        /// <summary>
        /// If any resource fails to load, the exception is swallowed and that image and those after
        /// it stay null, which leaves their picture boxes empty since ConvertToGrayscale returns
        /// null for null.
        /// </summary>
        private void LoadEquipmentImages()
        {
            try
            {
                _blueBodyImage = LoadImage("Resources/Sensors/blue_body.png");
                _redBodyImage = LoadImage("Resources/Sensors/red_body.png");
                _blueHeadImage = LoadImage("Resources/Sensors/blue_head.png");
                _redHeadImage = LoadImage("Resources/Sensors/red_head.png");

                // Set initial images (grayscale if disabled)
                picBlueBody.Source = ConvertToGrayscale(_blueBodyImage);
                picRedBody.Source = ConvertToGrayscale(_redBodyImage);
                picBlueHead.Source = ConvertToGrayscale(_blueHeadImage);
                picRedHead.Source = ConvertToGrayscale(_redHeadImage);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returns a new bitmap with the same size, DPI, format and palette whose colour bytes are
        /// replaced by one luminance value.
        /// </summary>
        private BitmapSource? ConvertToGrayscale(BitmapSource? source)
        {
            if (source == null) return null;
            // Stride is the byte length of one row rounded up to whole bytes; for a 3-pixel-wide
            // 32-bit image it is (3*32+7)/8 = 12.
            int stride = (source.PixelWidth * source.Format.BitsPerPixel + 7) / 8;
            byte[] pixels = new byte[stride * source.PixelHeight];
            source.CopyPixels(pixels, stride, 0);

            // Steps four bytes at a time, treating each pixel as B, G, R, A; for B=100, G=200,
            // R=50 the weighted sum is 11.4+117.4+14.95 = 143.75, truncated to 143 and written to
            // all three colour bytes.
            for (int i = 0; i < pixels.Length; i += 4)
            {
                // Convert to grayscale using standard luminosity formula
                byte gray = (byte)(pixels[i] * 0.114 + pixels[i + 1] * 0.587 + pixels[i + 2] * 0.299);
                pixels[i] = gray;     // B
                pixels[i + 1] = gray; // G
                pixels[i + 2] = gray; // R
                // Keep alpha channel unchanged
            }

            return BitmapSource.Create(source.PixelWidth, source.PixelHeight, 
                                       source.DpiX, source.DpiY, 
                                       source.Format, source.Palette, 
                                       pixels, stride);
        }

        /// <summary>
        /// The pack URI resolves the path as a resource compiled into the application, not as a
        /// file on disk.
        /// </summary>
        private BitmapSource LoadImage(string path)
        {
            return new BitmapImage(new Uri($"pack://application:,,,/{path}"));
        }
        #endregion

        #region --------------------------------------- Regras ---------------------------------------
        /// <summary>
        /// Fills the rule combos and selects the current GlobalRules values; a value outside 1 to
        /// 10 (1 to 5 for judge count) matches no item and leaves that combo without a selection.
        /// </summary>
        public void InitializeRules()
        {
            GlobalRules globalRules = GlobalRules.GetInstance();
            // The values are strings, so SelectedItem is set and read as text and converted back
            // with Convert.ToInt32 on save.
            List<string> points = Enumerable.Range(1, 10).Select(x => x.ToString()).ToList();

            cbxPunchPoints.ItemsSource = points;
            cbxBodyPoints.ItemsSource = points;
            cbxBodyTechPoints.ItemsSource = points;
            cbxHeadPoints.ItemsSource = points;
            cbxHeadTechPoints.ItemsSource = points;

            cbxJudgeCount.ItemsSource = Enumerable.Range(1, 5).Select(x => x.ToString()).ToList();

            cbxPunchPoints.SelectedItem = globalRules.PunchPoints.ToString();
            cbxBodyPoints.SelectedItem = globalRules.BodyPoints.ToString();
            cbxBodyTechPoints.SelectedItem = globalRules.BodyTechPoints.ToString();
            cbxHeadPoints.SelectedItem = globalRules.HeadPoints.ToString();
            cbxHeadTechPoints.SelectedItem = globalRules.HeadTechPoints.ToString();
            cbxJudgeCount.SelectedItem = globalRules.JudgesCountToConfirm.ToString();
            chkOldVersion.IsChecked = globalRules.OldVersion;
            cbxLanguage.SelectedValue = GlobalRules.GetInstance().Language;

            // The joystick panel is built here, after the rule lists, because it reads the same
            // GlobalRules instance.
            MontarSlotsJoystick();
        }

        /// <summary>
        /// Updates the in-memory GlobalRules first, so the new rules apply for the rest of the
        /// session even if the database write below fails.
        /// </summary>
        private void BttnSalvar_Click(object sender, RoutedEventArgs e)
        {
            GlobalRules rules = GlobalRules.GetInstance();
            // Convert.ToInt32 on a combo with no selection receives null and yields 0.
            rules.PunchPoints = Convert.ToInt32(cbxPunchPoints.SelectedItem);
            rules.BodyPoints = Convert.ToInt32(cbxBodyPoints.SelectedItem);
            rules.BodyTechPoints = Convert.ToInt32(cbxBodyTechPoints.SelectedItem);
            rules.HeadPoints = Convert.ToInt32(cbxHeadPoints.SelectedItem);
            rules.HeadTechPoints = Convert.ToInt32(cbxHeadTechPoints.SelectedItem);
            rules.JudgesCountToConfirm = Convert.ToInt32(cbxJudgeCount.SelectedItem);
            rules.OldVersion = chkOldVersion.IsChecked.GetValueOrDefault();

            // SelectedValue holds the LanguageEnum key; its name is parsed back into the enum,
            // then the window is re-labelled in the chosen language.
            GlobalRules.GetInstance().Language = (LanguageEnum)Enum.Parse(typeof(LanguageEnum), cbxLanguage.SelectedValue.ToString()!);
            ConfiguraLabels();

            // Persistir no banco de dados usando Entity Framework
            try
            {
                // Only the first GlobalRules row is updated; when the table is empty no fields are
                // set and SaveChanges has nothing to write, yet the success message is still
                // shown.
                using (BaseContext context = new BaseContext())
                {
                    // Buscar registro de configurações globais
                    var rulesModel = context.GlobalRules.FirstOrDefault();
                    if (rulesModel != null)
                    {
                        // Atualizar campos existentes
                        if (GlobalRules.GetInstance().Logo != null)
                        {
                            // Converter imagem para byte[]
                            using (var memoryStream = new MemoryStream())
                            {
                                // The logo is stored in its original encoding (RawFormat), so a
                                // PNG chosen in ChooseImage_Click is saved as PNG bytes.
                                GlobalRules.GetInstance().Logo!.Save(memoryStream, GlobalRules.GetInstance().Logo!.RawFormat);
                                rulesModel.Logo = memoryStream.ToArray();
                            }
                        }
                        rulesModel.Language = GlobalRules.GetInstance().Language;
                        rulesModel.OldVersion = GlobalRules.GetInstance().OldVersion;
                        rulesModel.HeadPoints = GlobalRules.GetInstance().HeadPoints;
                        rulesModel.HeadTechPoints = GlobalRules.GetInstance().HeadTechPoints;
                        rulesModel.BodyPoints = GlobalRules.GetInstance().BodyPoints;
                        rulesModel.BodyTechPoints = GlobalRules.GetInstance().BodyTechPoints;
                        rulesModel.PunchPoints = GlobalRules.GetInstance().PunchPoints;
                        rulesModel.JudgesCountToConfirm = GlobalRules.GetInstance().JudgesCountToConfirm;
                        // Joystick offsets and values edited in the capture panel are persisted
                        // here too, serialized from the same objects the panel mutates.
                        rulesModel.JoystickConfig = JoystickConfigSerializer.Serializar(GlobalRules.GetInstance().JoystickConfiguration);
                    }
                    context.SaveChanges();
                }
            }
            catch (Exception ex)
            {
                // As regras seguem valendo nesta sessão, mas não foram gravadas no banco
                MessageBox.Show(ex.Message, "", MessageBoxButton.OK, MessageBoxImage.Error);
                // Returning here skips the success message, so the user sees only the error.
                return;
            }

            MessageBox.Show(CrossCutting.Settings.Language.GetInstance(GlobalRules.GetInstance().Language).GetLabelsSettings.SaveSuccessfully, "", MessageBoxButton.OK, MessageBoxImage.Information);
        }
        #endregion

        #region --------------------------------------- OVR ---------------------------------------

        /// <summary>
        /// OVR settings are loaded from their file into GlobalRules before the fields are filled,
        /// so the form shows what was last saved with BttnSalvarOvr_Click.
        /// </summary>
        public void InitializeOvr()
        {
            ExternalSyncPersistence.LoadFromFile(GlobalRules.GetInstance());

            GlobalRules g = GlobalRules.GetInstance();
            txtOvrHost.Text = g.OvrHost;
            txtOvrPorta.Text = g.OvrPorta.ToString();
            txtOvrEquipamentoId.Text = g.OvrEquipamentoId;
            chkOvrHabilitado.IsChecked = g.OvrHabilitado;

            // The handler is removed in OnClosed; the immediate call shows the current state
            // without waiting for the next change.
            OvrService.Instancia.EstadoAlterado += AtualizarStatusOvr;
            AtualizarStatusOvr(OvrService.Instancia.Estado);
        }

        /// <summary>
        /// Orange (#FF9800) marks the connecting state between the red and green used elsewhere;
        /// any state not listed leaves the indicator as it was.
        /// </summary>
        private void AtualizarStatusOvr(EstadoConexaoOvr estado)
        {
            // Invoke is used because EstadoAlterado may be raised from the service's own thread
            // rather than the UI thread.
            Dispatcher.Invoke(() =>
            {
                switch (estado)
                {
                    case EstadoConexaoOvr.Desconectado:
                        ovrStatusIndicator.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#F44336"));
                        txtOvrStatus.Text = "Desconectado";
                        break;
                    case EstadoConexaoOvr.Conectando:
                        ovrStatusIndicator.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF9800"));
                        txtOvrStatus.Text = "Conectando...";
                        break;
                    case EstadoConexaoOvr.Conectado:
                        ovrStatusIndicator.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#4CAF50"));
                        txtOvrStatus.Text = "Conectado";
                        break;
                }
            });
        }

        /// <summary>
        /// Derives a repeatable id: the SHA-256 of machine name plus user name, hex-encoded in
        /// upper case and cut to its first 16 characters (8 bytes), so the same machine and user
        /// always get the same id.
        /// </summary>
        private void BttnGerarOvrId_Click(object sender, RoutedEventArgs e)
        {
            string raw = Environment.MachineName + Environment.UserName;
            using SHA256 sha256 = SHA256.Create();
            byte[] hash = sha256.ComputeHash(Encoding.UTF8.GetBytes(raw));
            txtOvrEquipamentoId.Text = Convert.ToHexString(hash)[..16];
        }

        private void BttnSalvarOvr_Click(object sender, RoutedEventArgs e)
        {
            // Validates before touching GlobalRules, so a rejected form leaves the stored settings
            // unchanged.
            string host = txtOvrHost.Text?.Trim() ?? "";
            if (string.IsNullOrEmpty(host))
            {
                MessageBox.Show("Informe o host do OVR.", "", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // Accepts only whole numbers from 1 to 65535, the valid TCP port range; "0", "70000"
            // or "abc" are all rejected.
            if (!int.TryParse(txtOvrPorta.Text?.Trim(), out int portaNum) || portaNum < 1 || portaNum > 65535)
            {
                MessageBox.Show("Porta inválida. Use um número entre 1 e 65535.", "", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            GlobalRules g = GlobalRules.GetInstance();
            g.OvrHost = host;
            g.OvrPorta = portaNum;
            g.OvrEquipamentoId = txtOvrEquipamentoId.Text?.Trim() ?? "";
            g.OvrHabilitado = chkOvrHabilitado.IsChecked.GetValueOrDefault();

            // OVR settings go to the ExternalSyncPersistence file, not to the database used by the
            // rules Save button.
            ExternalSyncPersistence.SaveToFile(g);
            MessageBox.Show("Configuração OVR salva.", "", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        /// <summary>
        /// Copies host, port and id into the in-memory GlobalRules without validation or writing
        /// the file; a port text that does not parse keeps the previous port, and the enabled
        /// checkbox is not read here.
        /// </summary>
        private async void BttnOvrConectar_Click(object sender, RoutedEventArgs e)
        {
            // Persiste o formulário na config antes de conectar, para o usuário não precisar
            // salvar separadamente pra testar a conexão.
            GlobalRules g = GlobalRules.GetInstance();
            g.OvrHost = txtOvrHost.Text?.Trim() ?? g.OvrHost;
            if (int.TryParse(txtOvrPorta.Text?.Trim(), out int portaNum))
                g.OvrPorta = portaNum;
            g.OvrEquipamentoId = txtOvrEquipamentoId.Text?.Trim() ?? g.OvrEquipamentoId;

            // ConectarAsync reads its settings from GlobalRules, which is why the form values are
            // copied in before the call.
            await OvrService.Instancia.ConectarAsync();
        }

        private async void BttnOvrDesconectar_Click(object sender, RoutedEventArgs e)
        {
            await OvrService.Instancia.DesconectarAsync();
        }

        #endregion

        #region --------------------------------------- Controle (captura do panel de computadores - atalhos por juiz) ---------------------------------------

        /// <summary>Monta os slots do panel de captura a partir da config atual do joystick (reativo a troca de idioma).</summary>
        private void MontarSlotsJoystick()
        {
            // Returns early when the panel control is not available, so this can be called before
            // the visual tree is ready.
            if (panelJoystickSlots == null)
                return;

            ILabelsSettings labels = CrossCutting.Settings.Language.GetInstance(GlobalRules.GetInstance().Language).GetLabelsSettings;

            lblJoystickTitle.Text = labels.JoystickConfig;
            lblJoystickHint.Text = labels.JoystickHint;
            lblJoystickStatus.Text = "";
            bttnSalvarJoystick.Content = "💾 " + labels.Save.ToUpper();

            // Rebuilding starts from an empty panel, label map and capture state, so no row or
            // pending capture from a previous build survives.
            panelJoystickSlots.Children.Clear();
            _labelsPorBotao.Clear();
            _slotEmCaptura = null;

            // Buttons are grouped by their judge device in order of first appearance; each group
            // gets a header followed by one row per button.
            var botoesPorJuiz = GlobalRules.GetInstance().JoystickConfiguration.Buttons.GroupBy(x => x.Joystick);

            foreach (var bloco in botoesPorJuiz)
            {
                // Devices other than Judge1 to Judge3 are shown as judge 1.
                int numeroJuiz = NumeroJuiz(bloco.Key);

                var cabecalho = new TextBlock
                {
                    Text = $"{labels.JoystickJudge} {numeroJuiz}",
                    FontWeight = System.Windows.FontWeights.Bold,
                    Foreground = System.Windows.Media.Brushes.White,
                    Margin = new Thickness(0, 10, 0, 5)
                };
                panelJoystickSlots.Children.Add(cabecalho);

                foreach (Button botao in bloco)
                    panelJoystickSlots.Children.Add(MontarLinhaSlot(botao, labels));
            }
        }

        /// <summary>
        /// Each row is a four-column grid: description (fills remaining width), current value
        /// (fixed 150), Capture and Clear (sized to content).
        /// </summary>
        private UIElement MontarLinhaSlot(Button botao, ILabelsSettings labels)
        {
            Grid grid = new Grid { Margin = new Thickness(10, 2, 0, 2) };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(150) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            TextBlock lblDescricao = new TextBlock
            {
                Text = DescreverSlot(botao, labels),
                Foreground = System.Windows.Media.Brushes.White,
                VerticalAlignment = VerticalAlignment.Center
            };
            Grid.SetColumn(lblDescricao, 0);
            grid.Children.Add(lblDescricao);

            TextBlock lblValor = new TextBlock
            {
                Text = DescreverValor(botao),
                Foreground = new SolidColorBrush(Color.FromRgb(0x21, 0x96, 0xF3)),
                VerticalAlignment = VerticalAlignment.Center
            };
            Grid.SetColumn(lblValor, 1);
            grid.Children.Add(lblValor);
            // Registering the value label here is what lets EngineCaptura_Action and LimparSlot
            // update this row later.
            _labelsPorBotao[botao] = lblValor;

            System.Windows.Controls.Button btnCapturar = new System.Windows.Controls.Button { Content = labels.JoystickCapture, Margin = new Thickness(5, 0, 0, 0), Padding = new Thickness(10, 4, 10, 4) };
            // The lambda captures this row's Button object, so each Capture and Clear button acts
            // on its own slot.
            btnCapturar.Click += (_, _) => IniciarCaptura(botao);
            Grid.SetColumn(btnCapturar, 2);
            grid.Children.Add(btnCapturar);

            System.Windows.Controls.Button btnLimpar = new System.Windows.Controls.Button { Content = labels.JoystickClear, Margin = new Thickness(5, 0, 0, 0), Padding = new Thickness(10, 4, 10, 4) };
            btnLimpar.Click += (_, _) => LimparSlot(botao);
            Grid.SetColumn(btnLimpar, 3);
            grid.Children.Add(btnLimpar);

            return grid;
        }

        /// <summary>
        /// Maps a judge device to the number used as ControllerEngine instance and header label;
        /// any other device falls back to 1.
        /// </summary>
        private static int NumeroJuiz(DeviceEnum dispositivo) => dispositivo switch
        {
            DeviceEnum.Judge1 => 1,
            DeviceEnum.Judge2 => 2,
            DeviceEnum.Judge3 => 3,
            _ => 1
        };

        /// <summary>
        /// Inverse of NumeroJuiz for 1 to 3, used to check which judge an engine event belongs to;
        /// other numbers map to Judge1.
        /// </summary>
        private static DeviceEnum JuizPorInstancia(int instancia) => instancia switch
        {
            1 => DeviceEnum.Judge1,
            2 => DeviceEnum.Judge2,
            3 => DeviceEnum.Judge3,
            _ => DeviceEnum.Judge1
        };

        /// <summary>
        /// Produces text such as "Punch · Red" using localized labels; hit types without a label
        /// use the enum name, and any athlete other than Red is shown as blue.
        /// </summary>
        private string DescreverSlot(Button botao, ILabelsSettings labels)
        {
            string tipo = botao.HitEnum switch
            {
                HitEnum.Punch => labels.ButtonPunch,
                HitEnum.Body => labels.ButtonBody,
                HitEnum.BodyTech => labels.ButtonTech,
                _ => botao.HitEnum.ToString()
            };
            string atleta = botao.AthleteWinnerEnum == AthleteWinnerEnum.Red ? labels.AthleteRed : labels.AthleteBlue;
            return $"{tipo} · {atleta}";
        }

        /// <summary>
        /// Shows "—" when no input is assigned; otherwise, for example, offset X with value 128 is
        /// shown as "X (128)".
        /// </summary>
        private static string DescreverValor(Button botao)
        {
            if (botao.JoystickOffset == null)
                return "—";
            return $"{botao.JoystickOffset} ({botao.Value})";
        }

        /// <summary>Marca o slot como "em captura": a próxima ação do juiz correspondente define o offset/valor. Re-clicar cancela.</summary>
        private void IniciarCaptura(Button botao)
        {
            // Clicking Capture on the slot already waiting cancels it; clicking another slot
            // simply moves the waiting state to that slot.
            ILabelsSettings labels = CrossCutting.Settings.Language.GetInstance(GlobalRules.GetInstance().Language).GetLabelsSettings;

            if (_slotEmCaptura == botao)
            {
                _slotEmCaptura = null;
                lblJoystickStatus.Text = "";
                return;
            }

            _slotEmCaptura = botao;
            lblJoystickStatus.Text = labels.JoystickWaiting;
            // The engine for the slot's judge is created on first use and kept until the window
            // closes, so later captures for that judge reuse it.
            GarantirEngineCaptura(NumeroJuiz(botao.Joystick));
        }

        /// <summary>Uma engine de leitura por juiz, independente da ControladorPluggin (que também é observer da SerialConnection).</summary>
        private void GarantirEngineCaptura(int numeroJuiz)
        {
            // At most one engine per judge number, which also keeps EngineCaptura_Action from
            // being subscribed twice to the same engine.
            if (_enginesCaptura.ContainsKey(numeroJuiz))
                return;

            ControllerEngine engine = new ControllerEngine(numeroJuiz);
            engine.Action += EngineCaptura_Action;
            _enginesCaptura[numeroJuiz] = engine;
        }

        private void EngineCaptura_Action(object? sender, ActionEventArgs e)
        {
            // Events arriving when no slot is waiting, or from a judge other than the waiting
            // slot's, are dropped.
            if (_slotEmCaptura == null)
                return;

            if (JuizPorInstancia(e.Instance) != _slotEmCaptura.Joystick)
                return;

            // The assignment is posted to the UI thread; the null check is repeated there because
            // a cancel click may have cleared the slot before the posted call runs.
            Dispatcher.BeginInvoke(() =>
            {
                if (_slotEmCaptura == null)
                    return;

                // Offset and value are written into the Button object held by
                // GlobalRules.JoystickConfiguration, so the change applies in memory at once but
                // is stored only when saved.
                _slotEmCaptura.JoystickOffset = e.JoystickState.Offset;
                _slotEmCaptura.Value = e.JoystickState.Value;

                if (_labelsPorBotao.TryGetValue(_slotEmCaptura, out TextBlock? lbl))
                    lbl.Text = DescreverValor(_slotEmCaptura);

                // Clearing the slot after the first matching input makes each Capture click take
                // exactly one input.
                _slotEmCaptura = null;
                lblJoystickStatus.Text = "";
            });
        }

        /// <summary>
        /// Removes the assignment in memory and shows "—" for the row; as with capture, nothing is
        /// written until a Save button is used.
        /// </summary>
        private void LimparSlot(Button botao)
        {
            botao.JoystickOffset = null;
            botao.Value = null;

            if (_labelsPorBotao.TryGetValue(botao, out TextBlock? lbl))
                lbl.Text = DescreverValor(botao);
        }

        private void BttnSalvarJoystick_Click(object sender, RoutedEventArgs e)
        {
            // The success message appears only when SalvarJoystick reports success; on failure it
            // has already shown the error.
            if (SalvarJoystick())
                MessageBox.Show(CrossCutting.Settings.Language.GetInstance(GlobalRules.GetInstance().Language).GetLabelsSettings.SaveSuccessfully, "", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        /// <summary>Persiste o estado atual (valor/offset são mutados direto no objeto). Falso, com o erro mostrado, se não gravou.</summary>
        private bool SalvarJoystick()
        {
            try
            {
                // Serialization happens inside the try, so a serialization error is reported the
                // same way as a database error.
                var jsonJoystick = JoystickConfigSerializer.Serializar(GlobalRules.GetInstance().JoystickConfiguration);

                using (BaseContext context = new BaseContext())
                {
                    var rulesModel = context.GlobalRules.FirstOrDefault();
                    // Only the JoystickConfig column of the first row changes; if the table is
                    // empty nothing is written and the method still returns true.
                    if (rulesModel != null)
                    {
                        rulesModel.JoystickConfig = jsonJoystick;
                        context.SaveChanges();
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
            return true;
        }

        /// <summary>Para as engines da página de captura ao fechar a janela de settings.</summary>
        private void PararEnginesCaptura()
        {
            // Each handler is removed before the engine is stopped, so no event raised while
            // stopping reaches this window; clearing the map lets a reopened panel create fresh
            // engines.
            foreach (ControllerEngine engine in _enginesCaptura.Values)
            {
                engine.Action -= EngineCaptura_Action;
                engine.Parar();
            }
            _enginesCaptura.Clear();
        }
        #endregion

        #region --------------------------------------- General ---------------------------------------
        /// <summary>
        /// The image is opened twice: as a WPF BitmapImage for the preview and as a
        /// System.Drawing.Image kept in GlobalRules, which BttnSalvar_Click later encodes and
        /// stores.
        /// </summary>
        private void ChooseImage_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog
            {
                Filter = "Images (*.PNG)|*.PNG",
                CheckFileExists = true,
                CheckPathExists = true,
                Multiselect = false
            };

            if (openFileDialog.ShowDialog().GetValueOrDefault())
            {
                logo.Source = new BitmapImage(new Uri(openFileDialog.FileName));
                // Only the in-memory logo changes here; it reaches the database when the rules
                // Save button is pressed.
                GlobalRules.GetInstance().Logo = System.Drawing.Image.FromFile(openFileDialog.FileName);
            }
        }
        #endregion

        private void BttnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// The language change takes effect immediately for this session; it is persisted only by
        /// BttnSalvar_Click.
        /// </summary>
        private void CbxLanguage_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cbxLanguage.SelectedValue != null)
            {
                // Only a LanguageEnum value is applied; any other kind of SelectedValue is
                // ignored.
                if(cbxLanguage.SelectedValue is LanguageEnum SelectedValue)
                {
                    GlobalRules.GetInstance().Language = SelectedValue;
                    ConfiguraLabels();
                }
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            // Only the current index needs detaching, since CbxSensor_SelectionChanged detaches
            // the previous instance whenever the sensor changes.
            SerialConnection.GetInstance(_connection).Detach(this);
            OvrService.Instancia.EstadoAlterado -= AtualizarStatusOvr;
            PararEnginesCaptura();
            base.OnClosed(e);
        }
    }
}
