/*
 * Adds a Clamp extension for double; for example, 12 clamped to 0..10 gives 10.
 */
using System;
using System.Linq;

namespace SYSALIX.Garsarel.ATeG.Mobile.CustomComponents
{
    public static class DoubleExtensions
    {
        public static double Clamp(this double self, double min, double max)
        {
            return Math.Min(max, Math.Max(self, min));
        }
    }
}
