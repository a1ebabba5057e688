/*
 * Declares User32.dll imports for the system caret, which Caret wraps, and the msvcrt.dll
 * floating-point control function, which NativeMethod.ControlFP wraps. Together they form part of
 * the internal static NativeAPI class.
 */
using System;
using System.Runtime.InteropServices;

namespace NativeUtility
{
    /// <summary>
    /// 原型方法的 Win32 API
    /// </summary>
    internal partial class NativeAPI
    {
        #region 光标操作
        /// <summary>
        /// 创建光标
        /// </summary>
        [DllImport("User32.dll")]
        public static extern int CreateCaret(IntPtr hWnd, IntPtr hBitmap, int nWidth, int hHeight);

        /// <summary>
        /// 销毁光标
        /// </summary>
        [DllImport("User32.dll")]
        public static extern int DestroyCaret();

        /// <summary>
        /// 显示光标
        /// </summary>
        [DllImport("User32.dll")]
        public static extern int ShowCaret(IntPtr hWnd);

        /// <summary>
        /// 隐藏光标
        /// </summary>
        [DllImport("User32.dll")]
        public static extern int HideCaret(IntPtr hWnd);

        /// <summary>
        /// 设置光标位置
        /// </summary>
        [DllImport("User32.dll")]
        public static extern int SetCaretPos(int x, int y);
        #endregion

        #region FPU 运算控制
        /// <summary>
        /// Only the bits set in mask are changed to the matching bits of val, and the resulting
        /// control word is returned, so a zero mask reads the word unchanged.
        /// </summary>
        [DllImport("msvcrt.dll")]
        public static extern uint _controlfp(uint val, uint mask);
        #endregion
    }
}
