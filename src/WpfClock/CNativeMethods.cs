using System;
using System.Runtime.InteropServices;

namespace WpfClock
{
    public static class CNativeMethods
    {
        /// <summary>
        /// Flags of DWM_BLURBEHIND.dwFlags: which of its members are set.
        /// </summary>
        [Flags]
        public enum DWM_BB : uint
        {
            DWM_BB_ENABLE                = 1,
            DWM_BB_BLURREGION            = 2,
            DWM_BB_TRANSITIONONMAXIMIZED = 4
        }

        /// <summary>
        /// The blur-behind properties of a window, laid out as the Windows API's DWM_BLURBEHIND.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct DWM_BLURBEHIND
        {
            public DWM_BB dwFlags;
            public bool   fEnable;
            public IntPtr hRgnBlur;
            public bool   fTransitionOnMaximized;
        }

        /// <summary>
        /// Declares the native DWM function which tells whether desktop composition is enabled.
        /// </summary>
        /// <returns>True if desktop composition is enabled.</returns>
        [DllImport("dwmapi.dll", PreserveSig = false)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool DwmIsCompositionEnabled();

        /// <summary>
        /// Declares the native DWM function which enables or disables the blur effect behind the specified window.
        /// </summary>
        /// <param name="hWnd">Window handle.</param>
        /// <param name="pBlurBehind">The blur-behind properties to apply.</param>
        /// <returns>S_OK on success, else an HRESULT error code.</returns>
        [DllImport("dwmapi.dll")]
        public static extern int DwmEnableBlurBehindWindow(IntPtr hWnd, ref DWM_BLURBEHIND pBlurBehind);
    }
}
