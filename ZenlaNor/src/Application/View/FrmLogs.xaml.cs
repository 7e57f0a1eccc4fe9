/*
 * Shows a live log of frames received from serial connections 0 through 4, with the newest frame
 * first. The constructor attaches the window as an observer to all five connections, and OnClosed
 * detaches it from the same five. Each Update moves onto the window's thread, drops null frames
 * and, when the points-only checkbox filters, frames whose Value is not positive, then builds one
 * coloured row in AdicionarLogItem. The panel holds at most 500 rows, while _totalEventos counts
 * every row added until the clear button resets the panel and the counter together.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using CrossCutting.Patterns.ObserverPattern;
using CrossCutting.Settings;
using Domain.Enums;

namespace Application.View
{
    public partial class FrmLogs : Window, IObserver
    {
        /// <summary>
        /// Counts rows added since the window opened or was last cleared. Trimming old rows does
        /// not lower it, so after 600 logged frames it reads 600 while only 500 rows remain.
        /// </summary>
        private int _totalEventos = 0;

        public FrmLogs()
        {
            InitializeComponent();
            
            // Attach as observer to all serial connections
            SerialConnection.GetInstance(0).Attach(this);
            SerialConnection.GetInstance(1).Attach(this);
            SerialConnection.GetInstance(2).Attach(this);
            SerialConnection.GetInstance(3).Attach(this);
            SerialConnection.GetInstance(4).Attach(this);

            // Clear button
            btnLimparLogs.Click += BtnLimparLogs_Click;
        }

        /// <summary>
        /// The panel and the counter are reset together, and the label is refreshed so it matches
        /// the empty list.
        /// </summary>
        private void BtnLimparLogs_Click(object sender, RoutedEventArgs e)
        {
            panelLogs.Children.Clear();
            _totalEventos = 0;
            AtualizarContador();
        }

        public void Update(FrameRecept frameRecept)
        {
            try
            {
                // Invoke runs synchronously on the window's dispatcher, the only thread allowed to
                // read the checkbox and change the panel.
                Dispatcher.Invoke(() =>
                {
                    if (frameRecept != null)
                    {
                        // Check if we should add this log
                        // If checkbox to show only with points is checked, skip logs without value
                        if (chkSomentePontos.IsChecked == false || frameRecept.Value > 0)
                        {
                            // An indeterminate checkbox filters like a checked one: IsChecked null
                            // makes null == false false, so only frames with Value > 0 pass. Only
                            // an explicit false logs every frame, including zero and negative
                            // values.
                            AdicionarLogItem(frameRecept);
                        }
                    }
                });
            }
            catch (Exception)
            {
                // Ignore errors
            }
        }

        private void AdicionarLogItem(FrameRecept frameRecept)
        {
            // The counter goes up before the row is built, so it also counts a frame whose row
            // building throws later.
            _totalEventos++;

            // Create log container with nice styling
            var borderLog = new Border
            {
                Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(250, 250, 250)),
                BorderBrush = new SolidColorBrush(System.Windows.Media.Color.FromRgb(189, 189, 189)),
                BorderThickness = new Thickness(0, 0, 0, 2),
                Padding = new Thickness(20, 14, 20, 14),
                Margin = new Thickness(0, 0, 0, 1)
            };

            var gridLog = new Grid();
            gridLog.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60) });
            gridLog.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(180) });
            gridLog.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(140) });
            gridLog.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80) });
            gridLog.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(110) });
            gridLog.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            // Status icon
            string icone = "⚪";
            // These neutral grey defaults stay for a frame with Value zero and no pause note. The
            // checks below choose one style by priority: positive, then negative, then pause text.
            SolidColorBrush backgroundColor = new SolidColorBrush(System.Windows.Media.Color.FromRgb(250, 250, 250));
            SolidColorBrush borderColor = new SolidColorBrush(System.Windows.Media.Color.FromRgb(189, 189, 189));
            
            if (frameRecept.Value > 0)
            {
                icone = "🎯";
                backgroundColor = new SolidColorBrush(System.Windows.Media.Color.FromRgb(232, 245, 233)); // Verde claro
                borderColor = new SolidColorBrush(System.Windows.Media.Color.FromRgb(76, 175, 80)); // Verde
            }
            else if (frameRecept.Value < 0)
            {
                icone = "⚠️";
                backgroundColor = new SolidColorBrush(System.Windows.Media.Color.FromRgb(255, 235, 238)); // Vermelho claro
                borderColor = new SolidColorBrush(System.Windows.Media.Color.FromRgb(244, 67, 54)); // Vermelho
            }
            else if ((frameRecept.Obs?.ToLower().Contains("pausa") ?? false) || (frameRecept.Obs?.ToLower().Contains("pause") ?? false))
            {
                // The pause style applies only when Value is exactly 0. Obs is matched
                // case-insensitively through ToLower, and a null Obs counts as no match. For
                // example, Value 0 with Obs "Pausa solicitada" gets the pause icon, while Value 3
                // with the same note gets the target icon.
                icone = "⏸️";
                backgroundColor = new SolidColorBrush(System.Windows.Media.Color.FromRgb(255, 243, 224)); // Laranja claro
                borderColor = new SolidColorBrush(System.Windows.Media.Color.FromRgb(255, 152, 0)); // Laranja
            }
            
            // These replace the default brushes set in the border's initializer with the style
            // chosen above.
            borderLog.Background = backgroundColor;
            borderLog.BorderBrush = borderColor;

            // Column 0: Icon
            var txtIcone = new TextBlock
            {
                Text = icone,
                FontSize = 24,
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Center
            };
            Grid.SetColumn(txtIcone, 0);

            // Column 1: Timestamp (formatado)
            var txtTime = new TextBlock
            {
                Text = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss"),
                FontSize = 14,
                Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(33, 33, 33)),
                VerticalAlignment = VerticalAlignment.Center,
                FontWeight = FontWeights.SemiBold
            };
            Grid.SetColumn(txtTime, 1);

            // Column 2: Device (mais destaque)
            var txtDevice = new TextBlock
            {
                Text = $"Dispositivo {frameRecept.Device}",
                FontSize = 14,
                Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(25, 118, 210)),
                VerticalAlignment = VerticalAlignment.Center,
                FontWeight = FontWeights.Bold
            };
            Grid.SetColumn(txtDevice, 2);

            // Column 3: Punch Value (valor da pancada)
            UIElement valorControl = null;
            // Zero shows a grey dash. Any other value gets a round badge showing its magnitude, so
            // -2 and 2 both show as 2.
            if (frameRecept.Value != 0)
            {
                SolidColorBrush valorBgColor;
                // The badge colour depends only on the device. BlueBody and BlueHead are blue, and
                // every other device value, including any outside the four named ones, is red.
                if (frameRecept.Device == DeviceEnum.BlueBody || frameRecept.Device == DeviceEnum.BlueHead)
                {
                    valorBgColor = new SolidColorBrush(System.Windows.Media.Color.FromRgb(33, 150, 243)); // Azul
                }
                else
                {
                    valorBgColor = new SolidColorBrush(System.Windows.Media.Color.FromRgb(244, 67, 54)); // Vermelho
                }

                var borderValor = new Border
                {
                    Width = 50,
                    Height = 50,
                    Background = valorBgColor,
                    CornerRadius = new CornerRadius(25),
                    HorizontalAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center
                };
                
                var txtValor = new TextBlock
                {
                    Text = Math.Abs(frameRecept.Value).ToString(),
                    FontSize = 18,
                    Foreground = Brushes.White,
                    FontWeight = FontWeights.Bold,
                    HorizontalAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center
                };
                
                borderValor.Child = txtValor;
                valorControl = borderValor;
            }
            else
            {
                valorControl = new TextBlock
                {
                    Text = "-",
                    FontSize = 16,
                    Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(158, 158, 158)),
                    HorizontalAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center
                };
            }
            Grid.SetColumn(valorControl, 3);

            // Column 4: Score
            SolidColorBrush placarBgColor;
            // Unlike the badge, the score column keeps the sign and colours by it: 3 shows "3" on
            // green, -2 shows "-2" on red, and 0 shows "0" on grey.
            if (frameRecept.Value > 0)
            {
                placarBgColor = new SolidColorBrush(System.Windows.Media.Color.FromRgb(76, 175, 80)); // Verde
            }
            else if (frameRecept.Value < 0)
            {
                placarBgColor = new SolidColorBrush(System.Windows.Media.Color.FromRgb(244, 67, 54)); // Vermelho
            }
            else
            {
                placarBgColor = new SolidColorBrush(System.Windows.Media.Color.FromRgb(158, 158, 158)); // Cinza
            }

            var borderScore = new Border
            {
                Background = placarBgColor,
                CornerRadius = new CornerRadius(5),
                Padding = new Thickness(16, 6, 16, 6),
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Center
            };
            var txtScore = new TextBlock
            {
                Text = frameRecept.Value.ToString(),
                FontSize = 15,
                Foreground = Brushes.White,
                FontWeight = FontWeights.Bold,
                HorizontalAlignment = HorizontalAlignment.Center
            };
            borderScore.Child = txtScore;
            Grid.SetColumn(borderScore, 4);

            // Column 5: Observação
            var txtObs = new TextBlock
            {
                Text = frameRecept.Obs ?? "-",
                FontSize = 14,
                Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(66, 66, 66)),
                VerticalAlignment = VerticalAlignment.Center,
                TextWrapping = TextWrapping.Wrap,
                FontWeight = FontWeights.Medium
            };
            Grid.SetColumn(txtObs, 5);

            // Each child is placed by the column set earlier with Grid.SetColumn, so the order of
            // these Add calls does not change the layout.
            gridLog.Children.Add(txtIcone);
            gridLog.Children.Add(txtTime);
            gridLog.Children.Add(txtDevice);
            gridLog.Children.Add(valorControl);
            gridLog.Children.Add(borderScore);
            gridLog.Children.Add(txtObs);

            borderLog.Child = gridLog;
            // Inserting at index 0 keeps the newest row at the top, so the oldest row is always
            // the last child.
            panelLogs.Children.Insert(0, borderLog); // Mais recentes primeiro

            // The label is updated before any trimming, so it shows the running total and not the
            // number of visible rows.
            AtualizarContador();

            // This check runs after every insert, so the 501st row pushes out the last child,
            // which is the oldest row, and the panel stays at 500.
            if (panelLogs.Children.Count > 500) // Limita logs
            {
                panelLogs.Children.RemoveAt(panelLogs.Children.Count - 1);
            }
        }

        private void AtualizarContador()
        {
            // The text reflects _totalEventos only, so it can exceed the number of rows visible in
            // the panel.
            txtTotalEventos.Text = $"Total de eventos: {_totalEventos}";
        }

        protected override void OnClosed(EventArgs e)
        {
            // Detach as observer
            SerialConnection.GetInstance(0).Detach(this);
            // These calls match the five Attach calls in the constructor, so the closed window is
            // removed as an observer from each of the five connections.
            SerialConnection.GetInstance(1).Detach(this);
            SerialConnection.GetInstance(2).Detach(this);
            SerialConnection.GetInstance(3).Detach(this);
            SerialConnection.GetInstance(4).Detach(this);
            
            base.OnClosed(e);
        }
    }
}
