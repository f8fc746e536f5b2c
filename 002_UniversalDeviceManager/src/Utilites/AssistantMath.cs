/*
 * Joins an integer part with a fraction made of mantis's decimal digits: (3, 25) uses a divisor of
 * 10^2 and gives 3.25, while a mantis of 0 returns exponent.
 */
using System;

namespace UniversalDeviceManager.Utilites
{
    public static class AssistantMath
    {
        public static float CreateFloat(int exponent, int mantis)
        {
            if (mantis == 0)
                return exponent;

            int order = (int)Math.Log10(mantis) + 1;
            return exponent + (float)mantis / (int)Math.Pow(10, order);
        }
    }
}
