/*
 * Renders a scoreboard overlay with athlete names, vertical blue and red life bars, a time text, a
 * timeout marker and animated KO and DRAW labels. Each update writes the life number immediately,
 * then sizes its bar as a fraction of the bar's parent height. If layout has not yet given that
 * parent a height, the update re-queues itself through the dispatcher. The two bars share one
 * first-update flag: while it is true, a bar is sized directly, and otherwise the change is
 * animated. Only UpdateBlueLifeBar clears the flag, so red updates are set without animation until
 * a blue update has sized its bar.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace ZenlaNor.Views.Components
{
    public partial class WpfLifeBarControl : UserControl
    {
        // Flag para controlar a primeira atualização da barra
        private bool _isInitialLifeBarUpdate = true;

        public WpfLifeBarControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A pass-through to the left name label; the control keeps no copy of the value.
        /// </summary>
        public string BluePlayerName
        {
            get { return lblLeftPlayerName.Text; }
            set { lblLeftPlayerName.Text = value; }
        }

        public string RedPlayerName
        {
            get { return lblRightPlayerName.Text; }
            set { lblRightPlayerName.Text = value; }
        }

        /// <summary>
        /// maxLife must be nonzero for the ratio to mean anything. For example, a parent 400 high
        /// with currentLife 30 and maxLife 120 gives a bar height of 100.
        /// </summary>
        public void UpdateBlueLifeBar(int currentLife, int maxLife)
        {
            lblBlueLifePoints.Text = currentLife.ToString();

            // Verificar se o container já foi renderizado
            if (!(blueLifeBar.Parent is FrameworkElement container) || container.ActualHeight == 0)
            {
                // Se o container ainda não foi renderizado, tentar novamente após renderização
                Dispatcher.BeginInvoke(new Action(() => UpdateBlueLifeBar(currentLife, maxLife)),
                    System.Windows.Threading.DispatcherPriority.Loaded);
                // A zero ActualHeight means layout has not run yet. The retry queued at Loaded
                // priority reuses the same arguments and repeats until the parent has a height.
                return;
            }

            // Calcular a nova altura baseada na proporção de vida
            double newHeight = container.ActualHeight * ((double)currentLife / maxLife);

            // Se for a primeira atualização, definir altura sem animação
            if (_isInitialLifeBarUpdate)
            {
                // The first sizing sets Height directly, so the bar starts at its level instead of
                // animating from its XAML height.
                blueLifeBar.Height = newHeight;
                _isInitialLifeBarUpdate = false;
                return;
            }

            // Animar para as atualizações subsequentes
            var animation = new DoubleAnimation
            {
                From = blueLifeBar.ActualHeight,
                To = newHeight,
                Duration = TimeSpan.FromSeconds(0.5),
                EasingFunction = new CubicEase { EasingMode = EasingMode.EaseOut }
            };

            // Because From is the current rendered height, a new value arriving mid-animation
            // continues from where the bar actually is. BeginAnimation replaces any running height
            // animation.
            blueLifeBar.BeginAnimation(FrameworkElement.HeightProperty, animation);
        }

        /// <summary>
        /// Uses the same calculation as UpdateBlueLifeBar, applied to the red bar and its parent.
        /// </summary>
        public void UpdateRedLifeBar(int currentLife, int maxLife)
        {
            lblRedLifePoints.Text = currentLife.ToString();

            // Verificar se o container já foi renderizado
            if (!(redLifeBar.Parent is FrameworkElement container) || container.ActualHeight == 0)
            {
                // Se o container ainda não foi renderizado, tentar novamente após renderização
                Dispatcher.BeginInvoke(new Action(() => UpdateRedLifeBar(currentLife, maxLife)),
                    System.Windows.Threading.DispatcherPriority.Loaded);
                return;
            }

            // Calcular a nova altura baseada na proporção de vida
            double newHeight = container.ActualHeight * ((double)currentLife / maxLife);

            // Se for a primeira atualização, definir altura sem animação
            if (_isInitialLifeBarUpdate)
            {
                // While the shared flag is still true, the bar is set directly and the flag is
                // left untouched.
                redLifeBar.Height = newHeight;
                return;
            }

            // Animar para as atualizações subsequentes
            var animation = new DoubleAnimation
            {
                From = redLifeBar.ActualHeight,
                To = newHeight,
                Duration = TimeSpan.FromSeconds(0.5),
                EasingFunction = new CubicEase { EasingMode = EasingMode.EaseOut }
            };

            redLifeBar.BeginAnimation(FrameworkElement.HeightProperty, animation);
        }
        public string TimeText
        {
            get { return lblTime.Text; }
            set { lblTime.Text = value; }
        }

        /// <summary>
        /// The timeout label is Collapsed rather than Hidden, so while hidden it takes no layout
        /// space.
        /// </summary>
        public bool IsTimeoutVisible
        {
            get { return lblTimeout.Visibility == Visibility.Visible; }
            set { lblTimeout.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        public Color KOColor
        {
            // The getter assumes the Foreground is a SolidColorBrush. The setter always installs
            // one, so the cast holds after any set.
            get { return ((SolidColorBrush)lblKO.Foreground).Color; }
            set { lblKO.Foreground = new SolidColorBrush(value); }
        }

        public void ShowKOEffect(Domain.Enums.AthleteWinnerEnum winner)
        {
            // Blue and Red each use their own colour; any other value, including None, shows KO in
            // white.
            switch (winner)
            {
                case Domain.Enums.AthleteWinnerEnum.Blue:
                    KOColor = Colors.Blue;
                    break;

                case Domain.Enums.AthleteWinnerEnum.Red:
                    KOColor = Colors.Red;
                    break;

                default:
                    KOColor = Colors.White;
                    break;
            }

            // Garantir que o texto 'KO' esteja visível
            lblKO.Visibility = Visibility.Visible;

            // Grows the label horizontally from 10% to full size over 0.5 s. With EaseIn, BackEase
            // pulls it slightly back first.
            var animation = new DoubleAnimation
            {
                From = 0.1,
                To = 1,
                Duration = TimeSpan.FromSeconds(0.5),
                EasingFunction = new BackEase { EasingMode = EasingMode.EaseIn, Amplitude = 0.3 }
            };

            // Applies the same growth vertically, so both axes scale together.
            var fadeOutAnimation = new DoubleAnimation
            {
                From = 0.1,
                To = 1,
                Duration = TimeSpan.FromSeconds(0.5),
                EasingFunction = new BackEase { EasingMode = EasingMode.EaseIn, Amplitude = 0.3 }
            };

            // Opacity goes from 0 to 1 and back in 0.4 s, three times, about 1.2 s in all,
            // alongside the scaling.
            var blinkAnimation = new DoubleAnimation
            {
                From = 0,
                To = 1,
                Duration = TimeSpan.FromSeconds(0.2),
                AutoReverse = true,
                RepeatBehavior = new RepeatBehavior(3)
            };

            var storyboard = new Storyboard();
            Storyboard.SetTarget(animation, lblKO);
            // This path requires lblKO's RenderTransform to be a ScaleTransform; otherwise the
            // storyboard cannot resolve its target.
            Storyboard.SetTargetProperty(animation, new PropertyPath("(UIElement.RenderTransform).(ScaleTransform.ScaleX)"));
            storyboard.Children.Add(animation);

            Storyboard.SetTarget(fadeOutAnimation, lblKO);
            Storyboard.SetTargetProperty(fadeOutAnimation, new PropertyPath("(UIElement.RenderTransform).(ScaleTransform.ScaleY)"));
            storyboard.Children.Add(fadeOutAnimation);

            Storyboard.SetTarget(blinkAnimation, lblKO);
            Storyboard.SetTargetProperty(blinkAnimation, new PropertyPath(OpacityProperty));
            storyboard.Children.Add(blinkAnimation);

            storyboard.Begin();

            // Não reverta a visibilidade aqui, pois queremos que o KO fique visível durante o DRAW tambem
            // A visibilidade será controlada pelos métodos que chamam ShowKOEffect e ShowDrawEffect
            lblKO.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Collapses KO before showing DRAW, so this call never leaves both labels visible.
        /// </summary>
        public void ShowDrawEffect()
        {
            // Ocultar o KO primeiro e mostrar o DRAW
            lblKO.Visibility = Visibility.Collapsed;

            // Mostrar o DRAW
            lblDraw.Visibility = Visibility.Visible;

            // Same scale-and-blink sequence as the KO effect, but EaseOut makes the label
            // overshoot full size slightly before settling.
            var animation = new DoubleAnimation
            {
                From = 0.1,
                To = 1,
                Duration = TimeSpan.FromSeconds(0.5),
                EasingFunction = new BackEase { EasingMode = EasingMode.EaseOut, Amplitude = 0.3 }
            };
            var fadeOutAnimation = new DoubleAnimation
            {
                From = 0.1,
                To = 1,
                Duration = TimeSpan.FromSeconds(0.5),
                EasingFunction = new BackEase { EasingMode = EasingMode.EaseOut, Amplitude = 0.3 }
            };
            var blinkAnimation = new DoubleAnimation
            {
                From = 0,
                To = 1,
                Duration = TimeSpan.FromSeconds(0.2),
                AutoReverse = true,
                RepeatBehavior = new RepeatBehavior(3)
            };

            var storyboard = new Storyboard();
            // As with KO, lblDraw's RenderTransform must be a ScaleTransform for these paths to
            // resolve.
            Storyboard.SetTarget(animation, lblDraw);
            Storyboard.SetTargetProperty(animation, new PropertyPath("(UIElement.RenderTransform).(ScaleTransform.ScaleX)"));
            storyboard.Children.Add(animation);

            Storyboard.SetTarget(fadeOutAnimation, lblDraw);
            Storyboard.SetTargetProperty(fadeOutAnimation, new PropertyPath("(UIElement.RenderTransform).(ScaleTransform.ScaleY)"));
            storyboard.Children.Add(fadeOutAnimation);

            Storyboard.SetTarget(blinkAnimation, lblDraw);
            Storyboard.SetTargetProperty(blinkAnimation, new PropertyPath(OpacityProperty));
            storyboard.Children.Add(blinkAnimation);

            storyboard.Begin();
        }

    }
}
