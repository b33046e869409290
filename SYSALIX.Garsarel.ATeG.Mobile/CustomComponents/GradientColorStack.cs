/*
 * A StackLayout holding start and end colors as plain, non-bindable properties.
 */
using Xamarin.Forms;

namespace SYSALIX.Garsarel.ATeG.Mobile.CustomComponents
{
    public class GradientColorStack : StackLayout
    {
        public Color StartColor { get; set; }

        public Color EndColor { get; set; }
 
    }
}
