// Stand-in for Syncfusion.Core.XForms' SfTextInputLayout (namespace Syncfusion.XForms.TextInputLayout):
// a hint around its input view, which is its content.
using Xamarin.Forms;

namespace Syncfusion.XForms.TextInputLayout
{
    public enum ContainerType { Filled, Outlined, None }

    [ContentProperty(nameof(InputView))]
    public class SfTextInputLayout : ContentView
    {
        public static readonly BindableProperty HintProperty =
            BindableProperty.Create(nameof(Hint), typeof(string), typeof(SfTextInputLayout));

        public string Hint
        {
            get => (string)GetValue(HintProperty);
            set => SetValue(HintProperty, value);
        }

        public ContainerType ContainerType { get; set; }

        public View InputView
        {
            get => Content;
            set => Content = value;
        }
    }
}
