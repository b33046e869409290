// Stand-in for Xamarin.Forms.Platform.Android's FormsAppCompatActivity and what its renderers do for pages:
// platform-enable the visible pages, send Appearing/Disappearing when the visible page changes, and receive
// the page dialogs (alert, action sheet, prompt) so that the host can show and answer them.
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Android.App;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : Activity
    {
        Application application;
        bool started;

        protected void LoadApplication(Application application)
        {
            this.application = application ?? throw new System.ArgumentNullException(nameof(application));
            Application.SetCurrentApplication(application);
            VisiblePages.Attach(application);
        }

        protected override void OnStart()
        {
            base.OnStart();
            if (!started && application != null)
            {
                started = true;
                application.SendStart();
            }
        }
    }

    /// <summary>The dialogs the app has opened and nobody has answered yet (answer with their SetResult).</summary>
    public static class Dialogs
    {
        static readonly List<object> open = new List<object>();
        static readonly object subscriber = new object();

        /// <summary>The dialog on top: an AlertArguments, ActionSheetArguments or PromptArguments; null when none.</summary>
        public static object Current
        {
            get
            {
                lock (open)
                {
                    open.RemoveAll(Answered);
                    return open.LastOrDefault();
                }
            }
        }

        internal static void Listen()
        {
            lock (open) open.Clear();
            MessagingCenter.Unsubscribe<Page, AlertArguments>(subscriber, Page.AlertSignalName);
            MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(subscriber, Page.ActionSheetSignalName);
            MessagingCenter.Unsubscribe<Page, PromptArguments>(subscriber, Page.PromptSignalName);
            MessagingCenter.Subscribe<Page, AlertArguments>(subscriber, Page.AlertSignalName, (_, a) => Add(a));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(subscriber, Page.ActionSheetSignalName, (_, a) => Add(a));
            MessagingCenter.Subscribe<Page, PromptArguments>(subscriber, Page.PromptSignalName, (_, a) => Add(a));
        }

        static void Add(object dialog)
        {
            lock (open) open.Add(dialog);
        }

        static bool Answered(object dialog) => dialog switch
        {
            AlertArguments a => a.Result.Task.IsCompleted,
            ActionSheetArguments s => s.Result.Task.IsCompleted,
            PromptArguments p => p.Result.Task.IsCompleted,
            _ => true,
        };
    }

    /// <summary>
    /// Which pages are on screen: the top modal page, else MainPage, and inside it the pages each container shows
    /// (a FlyoutPage both its flyout and its detail, a NavigationPage or TabbedPage its current page).
    /// </summary>
    static class VisiblePages
    {
        static readonly string[] watched = { "MainPage", "CurrentPage", "Detail", "Flyout", "Master", "IsPresented" };
        static readonly HashSet<Page> hooked = new HashSet<Page>();
        static Application application;
        static List<Page> shown = new List<Page>();
        static bool scheduled;

        public static void Attach(Application app)
        {
            if (application != null)
            {
                application.PropertyChanged -= OnPropertyChanged;
                application.ModalPushed -= OnModal;
                application.ModalPopped -= OnModal;
            }
            foreach (var page in hooked)
                page.PropertyChanged -= OnPropertyChanged;
            hooked.Clear();
            shown = new List<Page>();
            scheduled = false;
            Dialogs.Listen();

            application = app;
            app.PropertyChanged += OnPropertyChanged;
            app.ModalPushed += OnModal;
            app.ModalPopped += OnModal;
            Schedule();
        }

        static void OnModal(object sender, System.EventArgs e) => Schedule();

        static void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Android's platform starts a new navigation model for a new MainPage: the modal pages go with the old one.
            if (sender is Application app && e.PropertyName == "MainPage" && app.MainPage != null)
                while (app.MainPage.Navigation.ModalStack.Count > 0)
                    app.MainPage.Navigation.PopModalAsync(false);
            if (watched.Contains(e.PropertyName))
                Schedule();
        }

        // Like the renderers, react after the change has finished, from the UI queue.
        static void Schedule()
        {
            if (scheduled)
                return;
            scheduled = true;
            var app = application;
            Device.BeginInvokeOnMainThread(() =>
            {
                if (app == application)
                    Update();
            });
        }

        static void Update()
        {
            scheduled = false;
            var now = new List<Page>();
            var main = application.MainPage;
            var modals = main?.Navigation.ModalStack;
            Add(modals != null && modals.Count > 0 ? modals[modals.Count - 1] : main, now);

            for (int i = shown.Count - 1; i >= 0; i--)
                if (!now.Contains(shown[i]))
                    shown[i].SendDisappearing();
            shown = now;
            foreach (var page in now)
            {
                if (hooked.Add(page))
                    page.PropertyChanged += OnPropertyChanged;
                page.IsPlatformEnabled = true;
                page.SendAppearing();
            }
        }

        static void Add(Page page, List<Page> pages)
        {
            if (page == null || pages.Contains(page))
                return;
            pages.Add(page);
            if (page is FlyoutPage flyout)
            {
                Add(flyout.Flyout, pages);
                Add(flyout.Detail, pages);
            }
            else if (page is IPageContainer<Page> container)
                Add(container.CurrentPage, pages);
        }
    }
}
