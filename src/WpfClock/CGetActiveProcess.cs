/*
 * Finds the executable behind the foreground window by mapping the window handle to its owning
 * process id, then reading that process's main module path. IsScreenSaverRunning treats a path
 * containing ".scr" as a running screen saver, and treats any exception during the lookup as not
 * running.
 */
using System;
using System.Runtime.InteropServices;

namespace WpfClock
{
    static class CGetActiveProcess
    {
        [DllImport("user32.dll")]
        public static extern IntPtr GetWindowThreadProcessId(IntPtr hWnd, out uint uiProcessId);

        /// <summary>
        /// Declares the native Win32 function which retrieves the foreground window. 
        /// </summary>
        [DllImport("User32.dll")]
        static extern IntPtr GetForegroundWindow();

        public static string GetActiveProcessFileName()
        {
            IntPtr ipHWnd = GetForegroundWindow();
            uint pId = 0;
            // The return value is ignored, so a failed lookup leaves pId at 0; in that case the
            // process lookup below can throw.
            GetWindowThreadProcessId(ipHWnd, out pId);

            System.Diagnostics.Process oProcessById = System.Diagnostics.Process.GetProcessById((int)pId);
            return oProcessById.MainModule.FileName.ToString();
        }

        public static bool IsScreenSaverRunning()
        {
            try
            {
                // The path is lowercased so the match ignores case. IndexOf returns -1 when the
                // text is absent, and "> 0" also rejects a match at index 0.
                return GetActiveProcessFileName().ToLower().IndexOf(".scr") > 0;
            }
            catch (Exception)
            {
                // GetProcessById or MainModule can throw, for example when the process has exited
                // or access is denied; such cases count as no screen saver.
                return false;
            }
        }
    }
}
