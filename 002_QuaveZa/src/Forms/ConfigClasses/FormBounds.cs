/*
 * Records a form's normal-state position and size, plus whether it was maximized, and reapplies
 * them to a form later. When the window is not in its normal state, Save reads RestoreBounds, so
 * the stored size is the one the window returns to. Restore acts only when both sizes have been
 * saved; otherwise it just sets the normal state.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace QuaveZa.Forms.ConfigClasses
{
    public class FormBounds : DeepCloneable<FormBounds>
    {
        public Point? Location = null;
        public Size? Size = null;
        public Size? ClientSize = null;
        public bool IsMaximized;
        /// <summary>
        /// Save never sets this flag. It chooses whether Restore places the form at the saved outer
        /// bounds or only sizes its client area.
        /// </summary>
        public bool UseLocation;



        public void Save( Form form )
        {
            if( form.WindowState == FormWindowState.Normal )
            {
                Location = form.Location;
                Size = form.Size;
                ClientSize = form.ClientSize;
            }
            else
            {
                Rectangle normalBounds = form.RestoreBounds;
                // The frame size is taken from the current window, or from its window style when
                // minimized, and assumed to equal the frame at normal size.
                Size clientGap = form.WindowState == FormWindowState.Minimized ? FrameGap( form ) : System.Drawing.Size.Subtract( form.Size, form.ClientSize );
                Location = normalBounds.Location;
                Size = normalBounds.Size;
                // Example: restore bounds of 800×600 with a 16×39 frame store a client size of
                // 784×561.
                ClientSize = new Size( normalBounds.Width - clientGap.Width, normalBounds.Height - clientGap.Height );
            }
            // A minimized form is saved as not maximized, so Restore brings it back in the normal
            // state.
            IsMaximized = ( form.WindowState == FormWindowState.Maximized );
        }

        public void Restore( Form form )
        {
            if( Size != null && ClientSize != null )
            {
                if( UseLocation && Location != null )
                {
                    form.StartPosition = FormStartPosition.Manual;
                    form.Size = Size.Value;
                    form.Location = Location.Value;
                }
                else
                {
                    // Manual would reuse the form's current location, and WindowsDefaultBounds
                    // lets Windows pick the size as well. Both are changed to
                    // WindowsDefaultLocation, where the system chooses only the position.
                    if( form.StartPosition == FormStartPosition.Manual || form.StartPosition == FormStartPosition.WindowsDefaultBounds )
                        form.StartPosition = FormStartPosition.WindowsDefaultLocation;
                    form.ClientSize = ClientSize.Value;
                }
                if( IsMaximized ) form.WindowState = FormWindowState.Maximized;
                else form.WindowState = FormWindowState.Normal;
            }
            else form.WindowState = FormWindowState.Normal;
        }

        [StructLayout( LayoutKind.Sequential )]
        private struct RECT { public int Left, Top, Right, Bottom; }

        [DllImport( "User32.dll" )]
        private static extern int GetWindowLong( IntPtr hWnd, int nIndex );

        [DllImport( "User32.dll" )]
        private static extern IntPtr GetMenu( IntPtr hWnd );

        [DllImport( "User32.dll" )]
        private static extern bool AdjustWindowRectEx( ref RECT lpRect, int dwStyle, bool bMenu, int dwExStyle );

        private static Size FrameGap( Form form )
        {
            RECT rect = new RECT();
            // AdjustWindowRectEx grows the zero rectangle by the non-client frame for the window's
            // style and extended style, counting a menu bar when GetMenu returns one. The result's
            // width and height are the frame's total size.
            AdjustWindowRectEx( ref rect, GetWindowLong( form.Handle, -16 ), GetMenu( form.Handle ) != IntPtr.Zero, GetWindowLong( form.Handle, -20 ) );
            return new Size( rect.Right - rect.Left, rect.Bottom - rect.Top );
        }
    }
}
