/*
 * Asks Windows through SystemParametersInfo whether a screen saver is currently running and
 * returns that flag. A console line is written when the native call fails, and another when the
 * answer is true.
 */
using System;
using System.Runtime.InteropServices;

namespace WpfClock
{
    static class CDetectScreenSaver
    {
        private const int
            SPI_GETSCREENSAVERRUNNING = 114;

        [DllImport("user32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        public static extern bool SystemParametersInfo(
           int iAction,
           int iParam,
           ref bool rbParam,
           int iWinIni
        );

        // Returns true if the screen saver is running; false if it is not or if the call failed.
        public static bool IsScreenSaverRunning()
        {
            // The native call writes its answer into this variable through the ref parameter, so
            // if the call fails the preset false is what gets returned.
            bool bScreenSaverRunning = false;

            if (!SystemParametersInfo(SPI_GETSCREENSAVERRUNNING, 0,
               ref bScreenSaverRunning, 0))
                System.Console.WriteLine("Call to SystemParametersInfo failed.");
            if( bScreenSaverRunning)
                    System.Console.WriteLine("Screen saver status: " + bScreenSaverRunning.ToString());
            return bScreenSaverRunning;
        }
    }
}
