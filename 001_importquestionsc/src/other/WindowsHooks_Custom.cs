/*
 * Installs mouse and keyboard hooks for the calling thread through SafeNativeMethods and turns
 * left-button presses into a static event. SetWindowsHooks keeps the callback delegates and the
 * returned hook handles in static fields; each callback passes its handle to CallNextHookEx, and
 * UnhookWindowsHooks releases both handles. All state is static, so only the handles from the
 * latest SetWindowsHooks call are kept for unhooking.
 */
using System;
using System.Runtime.InteropServices;

namespace import_questions_c.other
{
    public class WindowsHooks_Custom
    {
        /// <summary>
        /// Keeping the delegates in static fields keeps them reachable while native code still
        /// holds pointers to them; a collected delegate would leave the hook calling into freed
        /// memory.
        /// </summary>
        public static SafeNativeMethods.HookProc _mouseProc;
        public  static SafeNativeMethods.HookProc _keyboardProc;
        /// <summary>
        /// Subscribers receive only WM_LBUTTONDOWN; other mouse messages are passed on without
        /// being raised.
        /// </summary>
        public delegate void WindowMessagesHandler(SafeNativeMethods.WindowMessages eventName);
        public static event WindowMessagesHandler WindowMessagesEvent;
       
        /// <summary>
        /// Handles returned by SetWindowsHookEx are needed both by CallNextHookEx in the callbacks
        /// and by UnhookWindowsHookEx.
        /// </summary>
        static IntPtr _hookIdMouse;
        static IntPtr _hookIdKeyboard;

        public static void SetWindowsHooks()
        {
            _mouseProc = new SafeNativeMethods.HookProc(MouseHookCallback);
            _keyboardProc = new SafeNativeMethods.HookProc(KeyboardHookCallback);

            // Passing this thread's id with a zero module handle scopes both hooks to messages for
            // this thread instead of the whole desktop.
            uint threadId = SafeNativeMethods.GetCurrentThreadId();

            _hookIdMouse = SafeNativeMethods.SetWindowsHookEx((uint)SafeNativeMethods.WindowsHooksCodes.WH_MOUSE, _mouseProc, IntPtr.Zero, threadId);
            _hookIdKeyboard = SafeNativeMethods.SetWindowsHookEx((uint)SafeNativeMethods.WindowsHooksCodes.WH_KEYBOARD, _keyboardProc, IntPtr.Zero, threadId);
        }

        
        /// <summary>
        /// 取消勾子
        /// </summary>
        public static void UnhookWindowsHooks()
        {
            SafeNativeMethods.UnhookWindowsHookEx(_hookIdKeyboard);

            SafeNativeMethods.UnhookWindowsHookEx(_hookIdMouse);

        }
        

        /// <summary>
        /// 鼠标事件回调
        /// </summary>
        /// <param name="nCode"></param>
        /// <param name="wParam"></param>
        /// <param name="lParam"></param>
        /// <returns></returns>
        static IntPtr MouseHookCallback(int nCode, IntPtr wParam, IntPtr lParam)
        {
            // A negative nCode means the message must be passed on untouched, so parsing happens
            // only for zero or above.
            if (nCode >= 0)
            {
                // lParam points to the extended mouse hook structure; wParam carries the window
                // message id, cast to the enum below.
                SafeNativeMethods.MouseHookStructEx mouseHookStructEx = (SafeNativeMethods.MouseHookStructEx)Marshal.PtrToStructure(lParam, typeof(SafeNativeMethods.MouseHookStructEx));
                SafeNativeMethods.WindowMessages eventName = (SafeNativeMethods.WindowMessages)(int)wParam;
                if (eventName == SafeNativeMethods.WindowMessages.WM_LBUTTONDOWN)
                {
                    if (WindowMessagesEvent != null)
                    {
                        WindowMessagesEvent(eventName);
                    }
                    System.Diagnostics.Debug.WriteLine("{0} event detected at position {1} - {2}", eventName, mouseHookStructEx.pt.X, mouseHookStructEx.pt.Y);
                }
            }

            // always call next hook in the chain
            return SafeNativeMethods.CallNextHookEx(_hookIdMouse, nCode, wParam, lParam);
        }

        /// <summary>
        /// 按键事件回调
        /// </summary>
        /// <param name="nCode"></param>
        /// <param name="wParam"></param>
        /// <param name="lParam"></param>
        /// <returns></returns>
        static IntPtr KeyboardHookCallback(int nCode, IntPtr wParam, IntPtr lParam)
        {
            // Keyboard events are only logged; no event is raised for them.
            if (nCode >= 0)
            {
                //keyhook
                System.Diagnostics.Debug.WriteLine("Key event detected.");
            }

            // always call next hook in the chain
            return SafeNativeMethods.CallNextHookEx(_hookIdKeyboard, nCode, wParam, lParam);
        }
    }
}
