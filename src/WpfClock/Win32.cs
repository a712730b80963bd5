using System;
using System.Runtime.InteropServices;

namespace WpfClock
{
    public static class Win32
    {
        /// <summary>
        /// Declares the native Win32 function which allows us to find the specified window. 
        /// </summary>
        [DllImport("User32.dll", EntryPoint = "FindWindow")]
        static extern IntPtr FindWindowNative(string strClassName, string strWindowName);

        /// <summary>
        /// Declares the native Win32 function which will allow us to move another
        /// application's window to the foreground. 
        /// </summary>
        [DllImport("User32.dll", EntryPoint = "SetForegroundWindow")]
        static extern IntPtr SetForegroundWindowNative(IntPtr ipHWnd);

        /// <summary>
        /// Brings the thread that created the specified window into the foreground and activates the window.
        /// </summary>
        /// <param name="ipHWnd">Window handle.</param>
        /// <returns>If the window was brought to the foreground, the return value is nonzero. If the window was not brought to the foreground, the return value is zero.</returns>
        public static IntPtr SetForegroundWindow(IntPtr ipHWnd)
        {
            return SetForegroundWindowNative(ipHWnd);
        }

        /// <summary>
        /// Retrieves a handle to the top-level window whose class name and window name match the specified strings.
        /// </summary>
        /// <param name="strClassName">The class name or atom that identifies the class to which the window belongs.</param>
        /// <param name="strWindowName">The window name.</param>
        /// <returns>If the function succeeds, the return value is the handle to the window that has the specified class name and window name.</returns>
        public static IntPtr FindWindow(string strClassName, string strWindowName)
        {
            return FindWindowNative(strClassName, strWindowName);
        }
    }
}
