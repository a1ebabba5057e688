/*
 * Exposes the User32 caret calls as static methods. A caret is created for a control's window,
 * then shown, moved and hidden, and finally destroyed.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace NativeUtility
{
    /// <summary>
    /// 光标
    /// </summary>
    public class Caret
    {
        #region 光标操作
        public static void Create(Control control, int width, int height)
        {
            // A zero bitmap handle gives a solid caret of the given width and height. The caret
            // stays hidden until Show is called.
            NativeAPI.CreateCaret(control.Handle, new System.IntPtr(0), width, height);
        }

        public static void Destory()
        {
            NativeAPI.DestroyCaret();
        }

        public static void Show(Control control)
        {
            NativeAPI.ShowCaret(control.Handle);
        }

        public static void Hide(Control control)
        {
            NativeAPI.HideCaret(control.Handle);
        }
        
        public static void SetPos(Point pos)
        {
            NativeAPI.SetCaretPos(pos.X, pos.Y);
        }
        #endregion
    }
}
