/*
 * Shows impact values arriving from five serial connections as an animated arc gauge, with hit
 * counters and a rolling history list. Each connection calls Update, which on the UI thread sets
 * the target value, updates the counters and the maximum, adds a history record, resets
 * currentValue to zero and starts a 10 ms timer. Each tick moves currentValue toward the target
 * and redraws the number, the percentage and the colored arc. The maximum typed into textBox1 sets
 * the full scale, and closing the window detaches it from all five connections.
 */
using CrossCutting.Patterns.ObserverPattern;
using CrossCutting.Settings;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace Application.View
{
    public partial class FrmPotencia : Window, IObserver
    {
        #region Properties
        private long targetValue;
        private long currentValue;
        private long maxHitValue;
        private long totalHits;
        /// <summary>
        /// Full-scale value used to work out the percentage and to clamp the animation. textBox1
        /// only ever replaces it with a positive number, so the percentage division never divides
        /// by zero.
        /// </summary>
        private long valorMaximo = 100;
        private DispatcherTimer animationTimer;
        /// <summary>
        /// Bound to historyList. It holds the newest hit first and keeps at most 20 records.
        /// </summary>
        private ObservableCollection<HitRecord> hitHistory = new ObservableCollection<HitRecord>();
        #endregion

        #region Initialize Component
        public FrmPotencia()
        {
            InitializeComponent();

            // Inicializar observers
            SerialConnection.GetInstance(0).Attach(this);
            // Registers with connection instances 0 to 4, and OnClosed detaches this window from
            // the same five.
            SerialConnection.GetInstance(1).Attach(this);
            SerialConnection.GetInstance(2).Attach(this);
            SerialConnection.GetInstance(3).Attach(this);
            SerialConnection.GetInstance(4).Attach(this);

            // Inicializar gauge
            InitializeGauge();

            // Inicializar histórico
            historyList.ItemsSource = hitHistory;

            // Timer para animação
            animationTimer = new DispatcherTimer();
            // The timer is only created here. Update starts it, and the tick handler stops it once
            // the value arrives.
            animationTimer.Interval = TimeSpan.FromMilliseconds(10);
            animationTimer.Tick += AnimationTimer_Tick;
        }
        #endregion

        #region Gauge Methods
        private void InitializeGauge()
        {
            UpdateGaugeBackground();
            UpdateGaugeForeground(0);
        }

        private void UpdateGaugeBackground()
        {
            // Gauge vai de 135° a 45° (270 graus total)
            double startAngle = 135;
            // 405 is used instead of 45 so that the end angle is greater than the start angle,
            // because CreateArcPath returns empty geometry otherwise. The Y axis points down, so
            // 135° is at the lower left, 405° is at the lower right, and the gap sits at the
            // bottom.
            double endAngle = 405; // 45 + 360

            // Uses the same center and radius as the foreground arc, so the colored arc lies
            // exactly on top of the track.
            PathGeometry pathGeometry = CreateArcPath(250, 250, 200, startAngle, endAngle);
            gaugeBackground.Data = pathGeometry;
        }

        private void UpdateGaugeForeground(double percentage)
        {
            if (percentage < 0) percentage = 0;
            if (percentage > 100) percentage = 100;

            double startAngle = 135;
            // For example, 50% gives a sweep of 135°, so the arc ends at 270°, straight up at the
            // top of the gauge.
            double sweepAngle = (270 * percentage) / 100;
            double endAngle = startAngle + sweepAngle;

            PathGeometry pathGeometry = CreateArcPath(250, 250, 200, startAngle, endAngle);
            gaugeForeground.Data = pathGeometry;

            // Atualizar cor baseada na porcentagem
            Color gaugeColor = GetGaugeColor(percentage);
            gaugeForeground.Stroke = new SolidColorBrush(gaugeColor);
            if (glowEffect != null)
            {
                glowEffect.Color = gaugeColor;
            }
        }

        private PathGeometry CreateArcPath(double centerX, double centerY, double radius,
                                           double startAngleDeg, double endAngleDeg)
        {
            // At 0% the start and end angles are equal, so the foreground gets empty geometry and
            // disappears.
            if (startAngleDeg >= endAngleDeg) return new PathGeometry();

            double startAngleRad = startAngleDeg * Math.PI / 180;
            double endAngleRad = endAngleDeg * Math.PI / 180;

            Point startPoint = new Point(
                centerX + radius * Math.Cos(startAngleRad),
                centerY + radius * Math.Sin(startAngleRad)
            );

            Point endPoint = new Point(
                centerX + radius * Math.Cos(endAngleRad),
                centerY + radius * Math.Sin(endAngleRad)
            );

            // An ArcSegment between two points can be drawn two ways, and this flag picks the
            // longer one. The background's 270° sweep needs it.
            bool isLargeArc = (endAngleDeg - startAngleDeg) > 180;

            PathFigure pathFigure = new PathFigure
            {
                StartPoint = startPoint,
                Segments = new PathSegmentCollection
                {
                    new ArcSegment
                    {
                        Point = endPoint,
                        Size = new Size(radius, radius),
                        SweepDirection = SweepDirection.Clockwise,
                        IsLargeArc = isLargeArc
                    }
                }
            };

            return new PathGeometry { Figures = new PathFigureCollection { pathFigure } };
        }

        private Color GetGaugeColor(double percentage)
        {
            // Three bands: 0–33 fades red to orange, 33–66 fades orange to yellow, and 66–100
            // fades yellow to green. For example, 50 gives (50−33)/33 ≈ 0.52 between orange and
            // yellow. The last band divides by 34 so that 100 reaches exactly green.
            if (percentage <= 33)
            {
                return InterpolateColor(
                    Color.FromRgb(244, 67, 54),   // Vermelho
                    Color.FromRgb(255, 152, 0),   // Laranja
                    (float)(percentage / 33));
            }
            else if (percentage <= 66)
            {
                return InterpolateColor(
                    Color.FromRgb(255, 152, 0),   // Laranja
                    Color.FromRgb(255, 235, 59),  // Amarelo
                    (float)((percentage - 33) / 33));
            }
            else
            {
                return InterpolateColor(
                    Color.FromRgb(255, 235, 59),  // Amarelo
                    Color.FromRgb(76, 175, 80),   // Verde
                    (float)((percentage - 66) / 34));
            }
        }

        private Color InterpolateColor(Color color1, Color color2, float fraction)
        {
            if (fraction < 0) fraction = 0;
            if (fraction > 1) fraction = 1;

            // The cast truncates the result. For example, halfway from red to orange, green is 67
            // + (152−67)×0.5 = 109.5, which becomes 109. Clamping the fraction keeps each channel
            // inside 0–255.
            byte r = (byte)(color1.R + (color2.R - color1.R) * fraction);
            byte g = (byte)(color1.G + (color2.G - color1.G) * fraction);
            byte b = (byte)(color1.B + (color2.B - color1.B) * fraction);

            return Color.FromRgb(r, g, b);
        }
        #endregion

        #region Animation Methods
        private void AnimationTimer_Tick(object sender, EventArgs e)
        {
            // The step is one twentieth of the remaining distance, at least 1, so the value rises
            // fast and then slows down. From 0 toward 100 the steps are 5, then 4 (95/20 with
            // integer division), and so on.
            long step = Math.Max(1, (targetValue - currentValue) / 20);

            if (currentValue < targetValue)
            {
                currentValue += step;
                if (currentValue > targetValue) currentValue = targetValue;
            }
            else if (currentValue > targetValue)
            {
                currentValue = targetValue;
            }

            // The gauge never goes past full scale, even when a hit is larger than valorMaximo.
            if (currentValue > valorMaximo)
                currentValue = valorMaximo;

            UpdateDisplay();

            // The second condition stops the timer when the target is above the maximum. The clamp
            // stops currentValue from ever reaching such a target, so the first condition alone
            // would never end the animation.
            if (currentValue >= targetValue || currentValue >= valorMaximo)
            {
                animationTimer.Stop();
            }
        }

        private void UpdateDisplay()
        {
            label1.Text = currentValue.ToString();

            // This can exceed 100 if the maximum is lowered below currentValue. The label then
            // shows the raw figure, while UpdateGaugeForeground clamps the arc.
            double percentage = (currentValue * 100.0) / valorMaximo;
            percentLabel.Text = $"{percentage:F1}%";

            UpdateGaugeForeground(percentage);
        }

        private void PlayImpactAnimation()
        {
            // Animação do anel de impacto
            var impactAnimation = (Storyboard)FindResource("ImpactAnimation");
            if (impactAnimation != null)
            {
                // The ring is set to 0.8 opacity before its storyboard begins.
                impactRing.Opacity = 0.8;
                impactAnimation.Begin();
            }

            // Animação de pulsação
            var pulseAnimation = (Storyboard)FindResource("PulseAnimation");
            if (pulseAnimation != null)
            {
                pulseAnimation.Begin();
            }
        }
        #endregion

        #region Data Methods
        private void Clear()
        {
            currentValue = 0;
            targetValue = 0;
            UpdateDisplay();
        }

        private void AddToHistory(long value)
        {
            // The color uses valorMaximo as it is at the moment of the hit. Changing the maximum
            // later does not recolor existing records.
            Color color = GetHistoryColor(value, valorMaximo);

            var record = new HitRecord
            {
                Value = value.ToString(),
                Time = DateTime.Now.ToString("HH:mm:ss"),
                Color = new SolidColorBrush(color)
            };

            hitHistory.Insert(0, record);

            // Limitar histórico a 20 itens
            while (hitHistory.Count > 20)
            {
                // New records go in at index 0, so trimming from the end drops the oldest ones.
                hitHistory.RemoveAt(hitHistory.Count - 1);
            }
        }

        private Color GetHistoryColor(long value, long max)
        {
            double percentage = (value * 100.0) / max;
            return GetGaugeColor(percentage);
        }

        public void Update(FrameRecept frameRecept)
        {
            if (frameRecept == null) return;

            try
            {
                // Invoke runs the body on the window's UI thread and blocks the caller until it
                // finishes. The labels, the history and the timer are all handled on that thread.
                Dispatcher.Invoke(() =>
                {
                    try
                    {
                        // Only positive values count as hits. Zero and negative frames change
                        // nothing.
                        if (frameRecept?.Value > 0)
                        {
                            targetValue = frameRecept?.Value ?? 0;
                            totalHits++;
                            totalHitsLabel.Text = totalHits.ToString();
                            lastHitLabel.Text = targetValue.ToString();

                            if (targetValue > maxHitValue)
                            {
                                // The record stores the raw hit value, not the value shown after
                                // clamping to valorMaximo.
                                maxHitValue = targetValue;
                                maxHitLabel.Text = maxHitValue.ToString();
                            }

                            AddToHistory(targetValue);

                            // Resetar para animação do zero
                            currentValue = 0;
                            // Setting currentValue to zero makes every hit animate from zero, even
                            // if the previous animation is still running. Starting a timer that is
                            // already running simply lets it continue.
                            animationTimer.Start();
                            PlayImpactAnimation();
                        }
                    }
                    catch (Exception)
                    {
                    }
                });
            }
            catch (Exception)
            {
            }
        }

        public void ScaleLabels(float scale)
        {
        }
        #endregion

        #region Events
        private void textBox1_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Convert.ToInt64 throws on empty or non-numeric text, and the catch keeps the
                // previous maximum. This means partial input while typing has no effect, and zero
                // or negative values are ignored.
                long newMax = Convert.ToInt64(textBox1.Text);
                if (newMax > 0)
                {
                    valorMaximo = newMax;
                    maxLabel.Text = valorMaximo.ToString();
                    UpdateDisplay();
                }
            }
            catch
            {
            }
        }

        private void bttnPotencia_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void bttnReset_Click(object sender, RoutedEventArgs e)
        {
            // Clears the counters, the history and the gauge, but keeps valorMaximo. A running
            // timer stops on its next tick, since the target is then zero.
            currentValue = 0;
            targetValue = 0;
            maxHitValue = 0;
            totalHits = 0;
            hitHistory.Clear();
            totalHitsLabel.Text = "0";
            maxHitLabel.Text = "0";
            lastHitLabel.Text = "0";
            UpdateDisplay();
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                Close();
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            // The timer is stopped first so no tick redraws the window after it has closed.
            animationTimer?.Stop();
            SerialConnection.GetInstance(0).Detach(this);
            SerialConnection.GetInstance(1).Detach(this);
            SerialConnection.GetInstance(2).Detach(this);
            SerialConnection.GetInstance(3).Detach(this);
            SerialConnection.GetInstance(4).Detach(this);
            base.OnClosed(e);
        }
        #endregion
    }

    /// <summary>
    /// One history row, with its text already formatted and its own brush taken from the gauge
    /// color scale.
    /// </summary>
    public class HitRecord
    {
        public string Value { get; set; }
        public string Time { get; set; }
        public Brush Color { get; set; }
    }
}
