/*
 * StackLayout subclass that holds gradient settings: a comma-separated color string and a
 * GradientColorStackMode.
 */
using Xamarin.Forms;

namespace SYSALIX.Garsarel.ATeG.Mobile.Renderers
{
    public class GradientLayout : StackLayout
    {
        public string ColorsList { get; set; }
        public Color[] Colors
        {
            get
            {
                // The list is parsed again on each read, and ColorsList must not be null; e.g.
                // "#FF0000, #00FF00" gives two colors.
                var colorsList = ColorsList.Split(',');
                var colors = new Color[colorsList.Length];
                for (int i = 0; i < colorsList.Length; i++)
                    colors[i] = Color.FromHex(colorsList[i].Trim());

                return colors;
            }
        }
        public GradientColorStackMode Mode { get; set; }
    }
}
