/*
 * Runs a form's message loop on its own thread so other threads can post work to it. The
 * constructor starts the thread and blocks until the form has been created and shown there, then
 * rethrows any failure. SynchronizeInvoke exposes that form for marshalling calls, and ExitThread
 * closes it to end the loop.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using System.ComponentModel;
using QuaveZa.Threading;

namespace QuaveZa.Forms
{
    /// <summary>
    /// Windowsメッセージループを有するスレッド。
    /// </summary>
    public class UIThread
    {
        private UIThreadForm form;
        private AutoResetEvent initEvent;
        private Exception exception;



        public UIThread()
            : this( ApartmentState.STA, true )
        {
        }

        public UIThread( ApartmentState state, bool isBackground )
        {
            this.initEvent = new AutoResetEvent( false );
            var thread = new Thread( new ThreadStart( this.ThreadStart ) );
            thread.SetApartmentState( state );
            thread.IsBackground = isBackground;
            thread.Start();
            // Blocks until ThreadStart signals. The event is set in a finally block, so this
            // returns whether or not the form was created.
            initEvent.WaitOne();
            initEvent.Close();
            initEvent = null;
            if( exception != null ) throw new Exception( "UIスレッドの生成に失敗しました。", exception );
        }



        /// <summary>
        /// UIスレッドの終了を待機しつつ、メインスレッドのメッセージ処理を行います。
        /// </summary>
        /// <param name="mainThread"></param>
        public void ExitThread( IMainThread mainThread )
        {
            // form.Close runs on the UI thread, and closing the form passed to Application.Run
            // ends its message loop.
            var result = SynchronizeInvoke.BeginInvoke( new MethodT( delegate() { form.Close(); } ), null );
            mainThread.WaitOne( result.AsyncWaitHandle );
        }

        public ISynchronizeInvoke SynchronizeInvoke
        {
            get { return form; }
        }



        private void ThreadStart()
        {
            try
            {
                form = new UIThreadForm();
                form.Show();
            }
            catch( Exception ex )
            {
                exception = ex;
                // Returning skips Application.Run and leaves the exception for the waiting
                // constructor to rethrow.
                return;
            }
            finally
            {
                initEvent.Set();
            }

            Application.Run( form );
        }
    }
}
