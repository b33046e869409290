// Stand-in for Syncfusion.SfCalendar.XForms: a month calendar with no drawing of its own. It knows the
// month it shows (the current month at first), its 6-week grid (VisibleDates, weeks start on
// Sunday), and raises MonthCellLoaded for each grid day and MonthChanged when it first appears and
// whenever the month changes. Its HeaderView is its visible content. The host raises day taps
// through RaiseCalendarTapped.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Xamarin.Forms;

namespace Syncfusion.SfCalendar.XForms
{
    public enum ViewMode { MonthView, YearView, Decade, Century }

    public class CalendarInlineEvent
    {
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public Color Color { get; set; }
    }

    public class CalendarEventCollection : ObservableCollection<CalendarInlineEvent> { }

    public class MonthViewSettings
    {
        public Color DateSelectionColor { get; set; }
        public Color SelectedDayTextColor { get; set; }
        public Color TodayBorderColor { get; set; }
        public Color TodayTextColor { get; set; }
        public Color TodaySelectionBackgroundColor { get; set; }
    }

    public class CalendarTappedEventArgs : EventArgs
    {
        public DateTime DateTime { get; set; }
    }

    public class MonthCellLoadedEventArgs : EventArgs
    {
        public DateTime Date { get; set; }
        public Color TextColor { get; set; }
    }

    public class MonthChangedEventArgs : EventArgs
    {
        public DateTime CurrentValue { get; set; }
    }

    public class SfCalendar : ContentView
    {
        public static readonly BindableProperty DataSourceProperty =
            BindableProperty.Create(nameof(DataSource), typeof(CalendarEventCollection), typeof(SfCalendar));

        private DateTime _month = FirstOfMonth(DateTime.Today);
        private Page _page;
        private Element _watchedTop;
        private bool _shown;

        public CalendarEventCollection DataSource
        {
            get => (CalendarEventCollection)GetValue(DataSourceProperty);
            set => SetValue(DataSourceProperty, value);
        }

        public ViewMode ViewMode { get; set; }
        public bool ShowNavigationButtons { get; set; } = true;
        public bool ShowLeadingAndTrailingDays { get; set; } = true;
        public MonthViewSettings MonthViewSettings { get; set; } = new MonthViewSettings();

        public View HeaderView
        {
            get => Content;
            set => Content = value;
        }

        /// <summary>The 42 days of the 6-week grid of the month on show.</summary>
        public IList<DateTime> VisibleDates
        {
            get
            {
                var first = _month.AddDays(-(int)_month.DayOfWeek);
                var dates = new List<DateTime>(42);
                for (int i = 0; i < 42; i++)
                    dates.Add(first.AddDays(i));
                return dates;
            }
        }

        public DateTime MoveToDate
        {
            get => _month;
            set => ShowMonth(FirstOfMonth(value));
        }

        public event EventHandler<CalendarTappedEventArgs> OnCalendarTapped;
        public event EventHandler<MonthCellLoadedEventArgs> OnMonthCellLoaded;
        public event EventHandler<MonthChangedEventArgs> MonthChanged;

        public void Forward() => ShowMonth(_month.AddMonths(1));

        public void Backward() => ShowMonth(_month.AddMonths(-1));

        /// <summary>Host entry point: the user taps the given day.</summary>
        public void RaiseCalendarTapped(DateTime date)
        {
            OnCalendarTapped?.Invoke(this, new CalendarTappedEventArgs { DateTime = date.Date });
        }

        private static DateTime FirstOfMonth(DateTime d) => new DateTime(d.Year, d.Month, 1);

        private void ShowMonth(DateTime month)
        {
            if (month == _month) return;
            _month = month;
            LoadMonth();
        }

        private void LoadMonth()
        {
            foreach (var day in VisibleDates)
                OnMonthCellLoaded?.Invoke(this, new MonthCellLoadedEventArgs { Date = day, TextColor = Color.Default });
            MonthChanged?.Invoke(this, new MonthChangedEventArgs { CurrentValue = _month });
        }

        // The real calendar loads its first month when it is put on screen. Here that is the first
        // Appearing of the page that holds it: follow the parent chain up to that page.
        protected override void OnParentSet()
        {
            base.OnParentSet();
            FindPage();
        }

        private void FindPage()
        {
            if (_page != null) return;
            Element top = this;
            while (top.Parent != null && !(top is Page))
                top = top.Parent;

            if (_watchedTop != null)
                _watchedTop.PropertyChanged -= TopPropertyChanged;
            _watchedTop = null;

            if (top is Page page)
            {
                _page = page;
                _page.Appearing += PageAppearing;
            }
            else
            {
                _watchedTop = top;
                _watchedTop.PropertyChanged += TopPropertyChanged;
            }
        }

        private void TopPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Parent))
                FindPage();
        }

        private void PageAppearing(object sender, EventArgs e)
        {
            if (_shown) return;
            _shown = true;
            _page.Appearing -= PageAppearing;
            LoadMonth();
        }
    }
}
