/*
 * Holds a shift value and an upper-shift flag in sequential layout.
 */
using System.Runtime.InteropServices;

namespace DataMatrix.net
{
    [StructLayout(LayoutKind.Sequential)]
    internal struct C40TextState
    {
        internal int Shift { get; set; }

        internal bool UpperShift { get; set; }
    }
}
