/*
 * An internal class with nothing but an empty parameterless constructor.
 */
namespace SYSALIX.Garsarel.ATeG.Mobile.CustomComponents
{
    class GradientView
    {
        public GradientView()
        {
        }
    }
}
