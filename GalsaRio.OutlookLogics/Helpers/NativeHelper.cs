using System;
using System.Runtime.InteropServices;

namespace GalsaRio.OutlookLogics.Helpers
{
    public static class NativeHelper
    {
        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;

            /// <summary>
            /// A minimized window is moved to -32000 and a hidden one has no size.
            /// </summary>
            public bool IsVisible => Left > -32000 && Top > -32000 && Right > Left && Bottom > Top;
        }

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool GetWindowRect(IntPtr hWnd, ref RECT lpRect);
    }
}
