/*
 * Uses a named mutex to tell whether another instance is already running. A registered window
 * message, broadcast to top-level windows, lets the running instance show itself.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace MutexManager
{
    public static class SingleInstance
    {
        private static readonly IntPtr HWND_BROADCAST = (IntPtr) 0xffff;
        private static Mutex mutex;

        /// <summary>
        /// RegisterWindowMessage gives the same number for the same string in every process, so
        /// both instances agree on it; on non-NT platforms the value is -1.
        /// </summary>
        public static readonly int WM_SHOWFIRSTINSTANCE = Environment.OSVersion.Platform == PlatformID.Win32NT
                                                              ? RegisterWindowMessage("WM_SHOWFIRSTINSTANCE|Hobbit")
                                                              : -1;

        public static bool Start()
        {
            bool onlyInstance;
            // The first creator owns the mutex. A later caller gets onlyInstance false and
            // disposes its own handle.
            var instanceMutex = new Mutex(true, "Hobbit", out onlyInstance);
            if(onlyInstance)
                mutex = instanceMutex;
            else
                instanceMutex.Dispose();
            return onlyInstance;
        }

        public static void Stop()
        {
            // Needs a prior successful Start, because mutex is null otherwise, and must run on the
            // thread that owns the mutex.
            mutex.ReleaseMutex();
            mutex.Dispose();
        }

        public static void ShowFirstInstance() => PostMessage(HWND_BROADCAST, WM_SHOWFIRSTINSTANCE, IntPtr.Zero, IntPtr.Zero);

        [DllImport("user32")]
        private static extern bool PostMessage(IntPtr hwnd, int message, IntPtr wParam, IntPtr lParam);

        [DllImport("user32", CharSet = CharSet.Unicode)]
        private static extern int RegisterWindowMessage(string message);
    }
}
