// Stand-in for Acr.UserDialogs: the loading dialog and the toasts, shown on the host's console
// ("[loading] Title" when a loading dialog is shown, "[toast] Text" for each toast).
using System;

namespace Acr.UserDialogs
{
    public enum MaskType { Black, Gradient, Clear, None }

    public interface IProgressDialog : IDisposable
    {
        string Title { get; set; }
        bool IsShowing { get; }
        void Show();
        void Hide();
    }

    public interface IUserDialogs
    {
        IProgressDialog Loading(string title = null, Action onCancel = null, string cancelText = null, bool show = true, MaskType? maskType = null);
        IDisposable Toast(string title, TimeSpan? dismissTimer = null);
        IDisposable Toast(ToastConfig config);
    }

    public static class UserDialogs
    {
        public static IUserDialogs Instance { get; set; } = new ConsoleUserDialogs();
    }

    public class ToastConfig
    {
        public ToastConfig(string message) { Message = message; }

        public string Message { get; set; }
        public TimeSpan Duration { get; set; } = TimeSpan.FromSeconds(2.5);
        public System.Drawing.Color? BackgroundColor { get; set; }

        public ToastConfig SetDuration(TimeSpan duration) { Duration = duration; return this; }
        public ToastConfig SetBackgroundColor(System.Drawing.Color color) { BackgroundColor = color; return this; }
    }

    internal static class Screen
    {
        // One line per message: line breaks inside a title become spaces.
        public static void Print(string tag, string text) =>
            Console.WriteLine("[" + tag + "] " + (text ?? "").Replace("\r", "").Replace("\n", " "));
    }

    internal class ConsoleUserDialogs : IUserDialogs
    {
        public IProgressDialog Loading(string title = null, Action onCancel = null, string cancelText = null, bool show = true, MaskType? maskType = null)
        {
            var dialog = new ProgressDialog { Title = title ?? "" };
            if (show)
                dialog.Show();
            return dialog;
        }

        public IDisposable Toast(string title, TimeSpan? dismissTimer = null) => Toast(new ToastConfig(title));

        public IDisposable Toast(ToastConfig config)
        {
            Screen.Print("toast", config.Message);
            return new Nothing();
        }

        private class Nothing : IDisposable { public void Dispose() { } }
    }

    internal class ProgressDialog : IProgressDialog
    {
        private volatile bool _showing;

        public string Title { get; set; }
        public bool IsShowing => _showing;

        public void Show()
        {
            if (_showing) return;
            _showing = true;
            Screen.Print("loading", Title);
        }

        public void Hide() => _showing = false;

        public void Dispose() => _showing = false;
    }
}
