using System;
using System.Windows.Forms;
namespace QuaveZa.Threading
{
	/// <summary>
	/// Windows フォームのメッセージループに MainThreadRoot のメインスレッド機能を継承させます。
	/// </summary>
	public class FormThread : MainThreadRoot
	{
		private readonly Form form;
		private readonly Timer timer = new Timer();

		/// <summary>
		/// FormThread クラスの新しいインスタンスを初期化します。
		/// </summary>
		/// <param name="form">依存している Windows フォームです。</param>
		/// <exception cref="ArgumentNullException"><paramref name="form"/> が null です。</exception>
		public FormThread( Form form )
		{
			if( form == null ) { throw new ArgumentNullException( "form" ); }

			this.form = form;
			this.timer.Interval = 1;
			this.timer.Tick += new EventHandler( timer_Tick );
		}

		/// <summary>
		/// コールバックの問い合わせがあったときに呼び出されます。
		/// </summary>
		/// <param name="level">最低でも要求されている処理の優先度が渡されます。</param>
		/// <remarks>この関数は任意のスレッドから呼び出される可能性があります。</remarks>
		protected override void OwnerQueryCallbackAsync( WorkLevels level )
		{
			// Callbacks are posted with BeginInvoke so this may be called from any thread without
			// blocking on the UI thread; both levels go through the form's message queue.
			if( level == WorkLevels.Normal ) form.BeginInvoke( this.callbackAsyncNormal );
			else form.BeginInvoke( this.callbackAsyncIdle );
		}

		/// <summary>
		/// コールバックの問い合わせがあったときに呼び出されます。
		/// </summary>
		/// <param name="level">最低でも要求されている処理の優先度が渡されます。</param>
		protected override void OwnerQueryCallback( WorkLevels level )
		{
			// Idle work is deferred through the 1 ms timer so it runs after pending messages
			// instead of being posted straight away.
			if( level == WorkLevels.Normal ) form.BeginInvoke( this.callbackNormal );
			else this.timer.Enabled = true;
		}

		private void timer_Tick( object sender, EventArgs e )
		{
			// Disable first so the timer fires once per request; a later OwnerQueryCallback
			// re-enables it.
			this.timer.Enabled = false;
			this.callbackIdle();
		}
	}
}
