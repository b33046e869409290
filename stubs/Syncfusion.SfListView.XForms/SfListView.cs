// Stand-in for Syncfusion.SfListView.XForms (namespace Syncfusion.ListView.XForms): a plain Forms view
// that holds the list's bound properties. There is no renderer: the host reads ItemsSource and
// ItemTemplate to show the items, and raises taps and drags through RaiseItemTapped/RaiseItemDragging.
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace Syncfusion.ListView.XForms
{
    public enum Orientation { Vertical, Horizontal }
    public enum DragStartMode { None, OnHold, OnDragIndicator }
    public enum AutoFitMode { None, Height, DynamicHeight }
    public enum DragAction { Start, Dragging, Drop }

    public abstract class LayoutBase { }

    public class LinearLayout : LayoutBase { }

    public class GridLayout : LayoutBase
    {
        public int SpanCount { get; set; } = 1;
    }

    public class ItemTappedEventArgs : EventArgs
    {
        public object ItemData { get; set; }
    }

    public class ItemSelectionChangedEventArgs : EventArgs { }

    public class ItemDraggingEventArgs : EventArgs
    {
        public DragAction Action { get; set; }
        public object ItemData { get; set; }
        public int OldIndex { get; set; }
        public int NewIndex { get; set; }
        public Point Position { get; set; }
    }

    public class SfListView : View
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(SfListView));
        public static readonly BindableProperty ItemTemplateProperty =
            BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(SfListView));
        public static readonly BindableProperty SelectedItemProperty =
            BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(SfListView), null, BindingMode.TwoWay);
        public static readonly BindableProperty LoadMoreCommandProperty =
            BindableProperty.Create(nameof(LoadMoreCommand), typeof(ICommand), typeof(SfListView));

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }

        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        public ICommand LoadMoreCommand
        {
            get => (ICommand)GetValue(LoadMoreCommandProperty);
            set => SetValue(LoadMoreCommandProperty, value);
        }

        public ObservableCollection<object> SelectedItems { get; } = new ObservableCollection<object>();

        public double ItemSize { get; set; } = 40;
        public LayoutBase LayoutManager { get; set; } = new LinearLayout();
        public Color SelectionBackgroundColor { get; set; } = Color.Default;
        public Orientation Orientation { get; set; }
        public DragStartMode DragStartMode { get; set; }
        public AutoFitMode AutoFitMode { get; set; }
        public bool AllowSwiping { get; set; }
        public DataTemplate LeftSwipeTemplate { get; set; }
        public DataTemplate RightSwipeTemplate { get; set; }

        public event EventHandler<ItemTappedEventArgs> ItemTapped;
        public event EventHandler<ItemDraggingEventArgs> ItemDragging;
        public event EventHandler<ItemSelectionChangedEventArgs> SelectionChanged;

        /// <summary>Host entry point: the user taps the row showing itemData.</summary>
        public void RaiseItemTapped(object itemData)
        {
            SelectedItems.Clear();
            SelectedItems.Add(itemData);
            SelectedItem = itemData;

            ItemTapped?.Invoke(this, new ItemTappedEventArgs { ItemData = itemData });
            SelectionChanged?.Invoke(this, new ItemSelectionChangedEventArgs());
        }

        /// <summary>
        /// Host entry point: the user drags the row at oldIndex by its indicator and drops it at
        /// newIndex, inside the list. Only the Drop is raised; reordering the source is the app's job.
        /// </summary>
        public void RaiseItemDragging(int oldIndex, int newIndex)
        {
            var item = (ItemsSource ?? new object[0]).Cast<object>().ElementAt(oldIndex);

            // A list on a phone screen always has a size; give it one if nothing laid it out, so
            // that the drop point lies inside its bounds.
            if (Bounds.Width <= 0 || Bounds.Height <= 0)
                Layout(new Rectangle(Bounds.X, Bounds.Y, 360, 640));

            ItemDragging?.Invoke(this, new ItemDraggingEventArgs
            {
                Action = DragAction.Drop,
                ItemData = item,
                OldIndex = oldIndex,
                NewIndex = newIndex,
                Position = Bounds.Center
            });
        }
    }

    /// <summary>The drag handle inside an item template.</summary>
    public class DragIndicatorView : ContentView
    {
        public SfListView ListView { get; set; }
    }
}
