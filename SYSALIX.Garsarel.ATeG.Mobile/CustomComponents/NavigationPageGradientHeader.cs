/*
 * A NavigationPage carrying left and right colors as bindable properties, so XAML or bindings can
 * set them; both default to Color.Accent. The constructor only hands the root page to the base
 * class.
 */
using Xamarin.Forms;

namespace SYSALIX.Garsarel.ATeG.Mobile.CustomComponents
{
    class NavigationPageGradientHeader : NavigationPage
    {
        public NavigationPageGradientHeader(Page root) : base(root)
        {
            
        }

        public static readonly BindableProperty RightColorProperty = BindableProperty.Create(
        propertyName: "RightColor",
        returnType: typeof(Color),
        declaringType: typeof(NavigationPageGradientHeader),
        defaultValue: Color.Accent);

        public static readonly BindableProperty LeftColorProperty = BindableProperty.Create(
        propertyName: "LeftColor",
        returnType: typeof(Color),
        declaringType: typeof(NavigationPageGradientHeader),
        defaultValue: Color.Accent);

        /// <summary>
        /// These properties read and write through the BindableProperty fields above, so their
        /// values take part in binding and change notification.
        /// </summary>
        public Color RightColor
        {
            get { return (Color)GetValue(RightColorProperty); }
            set { SetValue(RightColorProperty, value); }
        }

        public Color LeftColor
        {
            get { return (Color)GetValue(LeftColorProperty); }
            set { SetValue(LeftColorProperty, value); }
        }
    }
}
