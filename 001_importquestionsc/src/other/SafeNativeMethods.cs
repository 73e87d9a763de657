/*
 * Declares the Win32 functions, constants and structures used to install, chain and remove hooks
 * on the current thread.
 */
using System;
using System.Runtime.InteropServices;

namespace import_questions_c.other
{
    /// <summary>
    /// Win32 声明：线程内的鼠标、键盘钩子（WindowsHooks_Custom 使用）
    /// </summary>
    public static class SafeNativeMethods
    {
        /// <summary>
        /// A delegate passed to SetWindowsHookEx must stay referenced from managed code for as long
        /// as the hook is installed, or the garbage collector may collect it.
        /// </summary>
        public delegate IntPtr HookProc(int nCode, IntPtr wParam, IntPtr lParam);

        public enum WindowMessages
        {
            WM_LBUTTONDOWN = 0x0201
        }

        public enum WindowsHooksCodes
        {
            WH_KEYBOARD = 2,
            WH_MOUSE = 7
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct POINT
        {
            public int X;
            public int Y;
        }

        /// <summary>
        /// Field order and types follow the Win32 MOUSEHOOKSTRUCTEX layout, and sequential layout
        /// keeps that order when the struct is marshaled.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct MouseHookStructEx
        {
            public POINT pt;
            public IntPtr hwnd;
            public uint wHitTestCode;
            public IntPtr dwExtraInfo;
            public int mouseData;
        }

        [DllImport("kernel32.dll")]
        public static extern uint GetCurrentThreadId();

        [DllImport("user32.dll", SetLastError = true)]
        public static extern IntPtr SetWindowsHookEx(uint idHook, HookProc lpfn, IntPtr hMod, uint dwThreadId);

        [DllImport("user32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool UnhookWindowsHookEx(IntPtr hhk);

        [DllImport("user32.dll")]
        public static extern IntPtr CallNextHookEx(IntPtr hhk, int nCode, IntPtr wParam, IntPtr lParam);
    }
}
