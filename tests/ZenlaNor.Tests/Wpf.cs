// Test helper, not WPF: the few WPF members that the Service sources call, declared here so that the test project
// compiles those sources on Linux, where PresentationFramework is missing. There is no application
// (Application.Current is null), BeginInvoke runs the delegate at once on the caller's thread, no one answers a
// MessageBox, and a DispatcherTimer never ticks by itself: a test ends a round with RunOrPause() then Timeout(),
// and a rest with Timeout().
namespace System.Windows
{
    public class Application
    {
        public static Application Current => null;
        public Threading.Dispatcher Dispatcher { get; } = Threading.Dispatcher.CurrentDispatcher;
        public void Shutdown() { }
    }

    public enum MessageBoxButton { OK, YesNo }
    public enum MessageBoxImage { Error, Warning, Information, Question }
    public enum MessageBoxResult { None, Yes }

    public static class MessageBox
    {
        public static MessageBoxResult Show(string text, string caption, MessageBoxButton button, MessageBoxImage icon) => MessageBoxResult.None;
    }
}

namespace System.Windows.Threading
{
    public enum DispatcherPriority { Send }

    public class Dispatcher
    {
        public static Dispatcher CurrentDispatcher { get; } = new();
        public void BeginInvoke(DispatcherPriority priority, Delegate method) => method.DynamicInvoke();
        public void BeginInvoke(Delegate method, params object[] args) => method.DynamicInvoke(args);
    }

    public class DispatcherTimer
    {
        public TimeSpan Interval { get; set; }
#pragma warning disable CS0067 // never raised: the tests move the clock with RunOrPause() and Timeout()
        public event EventHandler Tick;
#pragma warning restore CS0067
        public void Start() { }
        public void Stop() { }
    }
}
