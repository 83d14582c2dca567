// Stand-in for the component system's start-up (Melviren.ComponentSystem.Interop.MiniCom).
// The stand-in object model is managed code, so there is no COM apartment to set up: it counts
// the balanced initialize/uninitialize calls.
using System;
using System.Threading;

namespace Melviren.ComponentSystem.Interop
{
    public static class MiniCom
    {
        static int initializeCount;

        public static void MelvirenCoInitialize(IntPtr reserved)
        {
            Interlocked.Increment(ref initializeCount);
        }

        public static void MelvirenCoUninitialize()
        {
            Interlocked.Decrement(ref initializeCount);
        }
    }
}
