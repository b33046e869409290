// Stand-in for Syncfusion.SfBadgeView.XForms (namespace Syncfusion.XForms.BadgeView): its content plus
// a badge text, with no drawing of its own.
using Xamarin.Forms;

namespace Syncfusion.XForms.BadgeView
{
    public enum BadgeType { None, Dark, Error, Info, Light, Primary, Secondary, Success, Warning }
    public enum BadgePosition { TopRight, TopLeft, BottomRight, BottomLeft }

    public class BadgeSetting
    {
        public BadgeType BadgeType { get; set; } = BadgeType.Primary;
        public Point Offset { get; set; }
        public BadgePosition BadgePosition { get; set; }
    }

    public class SfBadgeView : ContentView
    {
        public static readonly BindableProperty BadgeTextProperty =
            BindableProperty.Create(nameof(BadgeText), typeof(string), typeof(SfBadgeView), "");

        public string BadgeText
        {
            get => (string)GetValue(BadgeTextProperty);
            set => SetValue(BadgeTextProperty, value);
        }

        public BadgeSetting BadgeSettings { get; set; } = new BadgeSetting();
    }
}
