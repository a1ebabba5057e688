/*
 * Declares the User32 ScrollWindowEx import and the enums for its flags and result. The Rectangle
 * pointers stand in for the native RECT, whose four ints are left, top, right and bottom. Callers
 * must therefore put right and bottom into Width and Height, as NativeMethod.ScrollWindow does.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Drawing;

namespace NativeUtility
{
    /// <summary>
    /// 原型方法的 Win32 API
    /// </summary>
    internal partial class NativeAPI
    {
        #region 构造函数
        /// <summary>
        /// Private, so the class is used only through its static members.
        /// </summary>
        private NativeAPI() { }
        #endregion

        #region 窗口操作
        /// <summary>
        /// 滚动窗口相关API
        /// </summary>
        [DllImport("User32.dll")]
        public static unsafe extern ScrollWindowEx_Result ScrollWindowEx
        (
            IntPtr hWnd,
            int dx,
            int dy,
            Rectangle* prcScroll,
            Rectangle* prcClip,
            IntPtr hrgnUpdate,
            Rectangle* prcUpdate,
            ScrollWindowEx_Flag flags
        );

        /// <summary>
        /// 滚动窗口操作标志
        /// </summary>
        [Flags]
        public enum ScrollWindowEx_Flag
        {
            /// <summary>
            /// Combined with bitwise or; NativeMethod.ScrollWindow passes ScrollChildren,
            /// Invalidate and Erase, giving 0x7.
            /// </summary>
            ScrollChildren = 0x1,
            Invalidate = 0x2,
            Erase = 0x4,
            SmoothScroll = 0x10
        }

        /// <summary>
        /// 滚动窗口处理结果
        /// </summary>
        public enum ScrollWindowEx_Result
        {
            /// <summary>
            /// Zero signals failure, and the other values describe the region invalidated by the
            /// scroll.
            /// </summary>
            Error = 0,
            NullRegion = 1,
            SimpleRegion = 2,
            ComplexRegion = 3
        }
        #endregion
    }
}
