/*
 * Compares floats or doubles for approximate equality. Exact matches pass, values at or near zero
 * use an absolute threshold, and all other values use their difference relative to the sum of
 * their magnitudes.
 */
using System;

namespace Eldatix.AP.Common.Extensions
{
    public static class MathExtensions
    {
        public const float NormalFloatEpsilon = 1.1754944e-38f;
        public const double NormalDoubleEpsilon = 2.2250738585072014e-308d;
        public const double StandardDoubleEpsilon = 1e-5;
        public const float StandardFLoatEpsilon = 1e-5f;

        public static bool IsNearlyEqual(this double a, double b, double epsilon = StandardDoubleEpsilon)
        {
            var absA = Math.Abs(a);
            var absB = Math.Abs(b);
            var diff = Math.Abs(a - b);

            if (a == b)
            {
                // shortcut, handles infinities
                return true;
            }

            // Example: a = 0 and b = 1e-320 give diff 1e-320, which is below 1e-5 * 2.2e-308, so
            // they count as equal. With a = 0 and b = 1e-10 they do not.
            if (a == 0 || b == 0 || diff < NormalDoubleEpsilon)
            {
                // a or b is zero or both are extremely close
                // relative error is less meaningful here
                return diff < epsilon * NormalDoubleEpsilon;
            }
            // use relative error
            return (diff / Math.Min((absA + absB), double.MaxValue)) < epsilon;
        }

        public static bool IsNearlyEqual(this float a, float b, float epsilon = StandardFLoatEpsilon)
        {
            var absA = Math.Abs(a);
            var absB = Math.Abs(b);
            var diff = Math.Abs(a - b);

            if (a == b)
            {
                // shortcut, handles infinities
                return true;
            }

            if (a == 0 || b == 0 || diff < NormalFloatEpsilon)
            {
                // a or b is zero or both are extremely close
                // relative error is less meaningful here
                return diff < epsilon * NormalFloatEpsilon;
            }
            // use relative error
            return (diff / Math.Min((absA + absB), float.MaxValue)) < epsilon;
        }
    }
}
