using System;
using System.Windows.Forms;
using System.Drawing;

namespace NativeUtility
{
    /// <summary>
    /// 操作系统的本机方法
    /// </summary>
    public class NativeMethod
    {
        #region 构造函数
        private NativeMethod() { }
        #endregion

        #region 窗口操作方法
        /// <summary>
        /// 滚动窗口
        /// </summary>
        /// <param name="control">需要滚屏的控件</param>
        /// <param name="xMove">X 方向的偏移量</param>
        /// <param name="yMove">Y 方向的偏移量</param>
        /// <param name="rect">需要滚动的范围</param>
        public static unsafe void ScrollWindow(Control control, int xMove, int yMove, Rectangle rect)
        {
            // ScrollWindowEx takes a RECT of left, top, right, bottom, so Width and Height become
            // right and bottom; e.g. X=10, Width=100 gives right=110. rect is a copy, so the
            // caller's value is unchanged.
            rect.Width += rect.X;
            rect.Height += rect.Y;

            // The rectangle is passed as the clip area, so null prcScroll scrolls the whole client
            // area but only pixels inside rect change; no update region or update rectangle is
            // returned.
            NativeAPI.ScrollWindowEx
            (
                control.Handle,
                xMove,
                yMove,
                null,
                &rect,
                new IntPtr(0),
                null,
                NativeAPI.ScrollWindowEx_Flag.ScrollChildren
                | NativeAPI.ScrollWindowEx_Flag.Invalidate
                | NativeAPI.ScrollWindowEx_Flag.Erase
            );
        }

        /// <summary>
        /// 滚动全部窗口
        /// </summary>
        /// <param name="control">需要滚屏的控件</param>
        /// <param name="xMove">X 方向的偏移量</param>
        /// <param name="yMove">Y 方向的偏移量</param>
        public static void ScrollWindow(Control control, int xMove, int yMove)
        {
            // ClientRectangle starts at 0,0, so the conversion above leaves its size unchanged.
            ScrollWindow(control, xMove, yMove, control.ClientRectangle);
        }
        #endregion

        #region FPU 运算控制
        /// <summary>
        /// 控制 FPU 运算
        /// </summary>
        /// <param name="val">值</param>
        /// <param name="mask">掩码</param>
        /// <returns>小数运算状态</returns>
        public static FPUState ControlFP(FPUState val, FPUState mask)
        {
            // Only bits set in mask are changed to the matching bits of val; a zero mask just
            // reads the control word. The result is the whole control word after the change.
            return (FPUState)NativeAPI._controlfp((uint)val, (uint)mask);
        }
        #endregion
    }
}
