/*
 * Adds a Clamp extension that limits a double to the range from min to max.
 */
using System;
namespace Valdelor.Etailer.Helpers
{
    public static class DoubleExtensions
    {
        public static double Clamp(this double self, double min, double max)
        {
            return Math.Min(max, Math.Max(self, min));
        }
    }
}
