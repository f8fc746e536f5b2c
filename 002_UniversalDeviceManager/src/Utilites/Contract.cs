/*
 * Guard helper: Requires throws a freshly built TException, made through its parameterless
 * constructor, when condition is false.
 */
using System;
using System.Runtime.CompilerServices;

namespace UniversalDeviceManager.Utilites
{
    internal static class Contract
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal static void Requires<TException>(bool condition)
            where TException : Exception, new()
        {
            if (!condition) { throw new TException(); }
        }
    }
}
