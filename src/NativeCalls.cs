using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;

namespace FlexButtons
{
    /// <summary>
    /// Win32 calls used to read and drive another program's windows (N1MM Logger+).
    /// </summary>
    public class NativeCalls
    {
        private const uint WM_SETTEXT = 0x000C;
        private const uint WM_GETTEXT = 0x000D;
        private const uint WM_GETTEXTLENGTH = 0x000E;
        private const uint WM_CHAR = 0x0102;

        private delegate bool EnumWindowsProc(IntPtr hWnd, IntPtr lParam);

        [StructLayout(LayoutKind.Sequential)]
        private struct RECT
        {
            public int Left, Top, Right, Bottom;
        }

        [DllImport("user32.dll")]
        private static extern bool EnumWindows(EnumWindowsProc lpEnumFunc, IntPtr lParam);

        [DllImport("user32.dll")]
        private static extern uint GetWindowThreadProcessId(IntPtr hWnd, out uint lpdwProcessId);

        [DllImport("user32.dll")]
        private static extern bool IsWindowVisible(IntPtr hWnd);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr FindWindowEx(IntPtr parent, IntPtr childAfter, string className, string windowTitle);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern int GetWindowText(IntPtr hWnd, StringBuilder text, int maxCount);

        [DllImport("user32.dll")]
        private static extern int GetWindowTextLength(IntPtr hWnd);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr SendMessage(IntPtr hWnd, uint msg, IntPtr wParam, StringBuilder lParam);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr SendMessage(IntPtr hWnd, uint msg, IntPtr wParam, string lParam);

        [DllImport("user32.dll")]
        private static extern IntPtr SendMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll")]
        private static extern bool GetWindowRect(IntPtr hWnd, out RECT rect);

        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        private static extern IntPtr GetDC(IntPtr hWnd);

        [DllImport("user32.dll")]
        private static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

        [DllImport("gdi32.dll")]
        private static extern uint GetPixel(IntPtr hdc, int x, int y);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, EntryPoint = "GetPrivateProfileStringW")]
        public static extern uint GetProfileString(string section, string key, string defaultValue,
            StringBuilder returned, int size, string fileName);

        /// <summary>
        /// The visible top-level windows of a process, in Z order (the main window first).
        /// </summary>
        public static IEnumerable<IntPtr> FindWindowsWithId(uint processId)
        {
            var windows = new List<IntPtr>();
            EnumWindows((hWnd, lParam) =>
            {
                uint id;
                GetWindowThreadProcessId(hWnd, out id);
                if (id == processId && IsWindowVisible(hWnd))
                    windows.Add(hWnd);
                return true;
            }, IntPtr.Zero);
            return windows;
        }

        /// <summary>
        /// The direct children of a window, in Z order; their own children are not included.
        /// </summary>
        public static IEnumerable<IntPtr> FindAllChildWindows(IntPtr parent)
        {
            var windows = new List<IntPtr>();
            IntPtr child = IntPtr.Zero;
            while ((child = FindWindowEx(parent, child, null, null)) != IntPtr.Zero)
                windows.Add(child);
            return windows;
        }

        /// <summary>
        /// The direct children whose text begins with all but the last character of text, so
        /// "Snt" finds both the Snt and the Sn windows.
        /// </summary>
        public static IEnumerable<IntPtr> FindChildWindowsWithText(IntPtr parent, string text)
        {
            var windows = new List<IntPtr>();
            foreach (IntPtr w in FindAllChildWindows(parent))
            {
                var sb = new StringBuilder(text.Length);
                GetWindowText(w, sb, text.Length);
                if (sb.ToString() == text.Substring(0, text.Length - 1))
                    windows.Add(w);
            }
            return windows;
        }

        /// <summary>
        /// The caption of a window; for a control in another process it may be empty.
        /// </summary>
        public static string GetWindowText(IntPtr hWnd)
        {
            var sb = new StringBuilder(GetWindowTextLength(hWnd) + 1);
            GetWindowText(hWnd, sb, sb.Capacity);
            return sb.ToString();
        }

        /// <summary>
        /// The text of a control in another process, such as an edit field, by WM_GETTEXT.
        /// </summary>
        public static string GetRemoteWindowText(IntPtr hWnd)
        {
            int length = SendMessage(hWnd, WM_GETTEXTLENGTH, IntPtr.Zero, IntPtr.Zero).ToInt32();
            var sb = new StringBuilder(length + 1);
            SendMessage(hWnd, WM_GETTEXT, (IntPtr)sb.Capacity, sb);
            return sb.ToString();
        }

        /// <summary>
        /// Clears the control, then types the text into it character by character, so a tab
        /// moves the focus on.
        /// </summary>
        public static void SetRemoteWindowText(IntPtr hWnd, string text)
        {
            SendMessage(hWnd, WM_SETTEXT, IntPtr.Zero, "");
            foreach (char c in text)
                SendMessage(hWnd, WM_CHAR, (IntPtr)c, IntPtr.Zero);
        }

        public static Rect GetWindowRect(IntPtr hWnd)
        {
            RECT r;
            GetWindowRect(hWnd, out r);
            return new Rect(r.Left, r.Top, r.Right - r.Left, r.Bottom - r.Top);
        }

        /// <summary>
        /// The screen point just below the middle of the window's bottom edge, where the field
        /// under a label lies.
        /// </summary>
        public static Point GetWindowBottomCenter(IntPtr hWnd)
        {
            Rect r = GetWindowRect(hWnd);
            return new Point(r.Left + r.Width / 2, r.Bottom + 1);
        }

        /// <summary>
        /// True when the pixel just inside the window's top-left corner is white.
        /// </summary>
        public static bool IsWhite(IntPtr hWnd)
        {
            IntPtr hdc = GetDC(hWnd);
            uint color = GetPixel(hdc, 2, 2);
            ReleaseDC(hWnd, hdc);
            return (color & 0xFFFFFF) == 0xFFFFFF;
        }

        /// <summary>
        /// Brings window to the front, types keys into it as SendKeys does, then gives the front
        /// to returnTo.
        /// </summary>
        public static void SendKeysToWindow(IntPtr window, IntPtr returnTo, string keys)
        {
            SetForegroundWindow(window);
            System.Windows.Forms.SendKeys.SendWait(keys);
            SetForegroundWindow(returnTo);
        }
    }
}
