/*
 * Shows an instance of T inside a separate form owned by another UI thread, and keeps that form
 * laid over this placeholder control's screen rectangle. Size, move, visibility, parent and
 * activation changes along this control's ancestor chain all funnel into UpdateSubControl. It
 * stores the wanted visibility and screen bounds under a lock and, unless a post is still pending,
 * posts UpdateSubControl_Begin to the display thread. There a timer batches requests until
 * UpdateSubControl_End applies the latest snapshot, creating the form the first time it should be
 * visible. Disposal sets a flag that makes the display thread dispose its own form and timer.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using System.ComponentModel;

namespace QuaveZa.Forms
{
	/// <summary>
	/// 指定されたスレッド上でコントロールの表示/非表示をBeginInvokeで更新するコントロールです。
	/// <para>
	/// <typeparamref name="T"/>を別スレッドでコントロール生成し、異常を発生させず配置するためのコントロールです。<br/>
	/// 初回のコントロール生成のみは表示タイミングで行います。
	/// </para>
	/// </summary>
	/// <typeparam name="T"><see cref="Control"/>または、<see cref="Control"/>を継承したクラスを指定します。</typeparam>
	public class AsyncControl<T> : Control where T : Control, new()
	{
		Form form;
		/// <summary>
		/// The controls list doubles as the lock shared by the owning thread and the display
		/// thread. The field is never reassigned, so every lock uses the same object.
		/// </summary>
		object lockObject { get { return this.controls; } }
		UIThread subThread;

		/// <summary>
		/// A snapshot written by UpdateSubControl and read by UpdateSubControl_End, both under
		/// lockObject. isModify stays true from a post until the display thread consumes it, so a
		/// burst of changes posts only once.
		/// </summary>
		Rectangle boundsInScreen;
		bool isModify, isVisible;
		bool isDisposed;

		AsyncControlForm subForm;
		T subControl;
		Timer subTimer;

		List<Control> controls = new List<Control>();
		/// <summary>
		/// 指定されたスレッド上で表示するコントロールを生成します。
		/// </summary>
		/// <param name="subThread">表示用スレッド。</param>
		/// <exception cref="ArgumentNullException"><paramref name="subThread"/>が無効な値である場合</exception>
		public AsyncControl( UIThread subThread )
		{
			if ( subThread == null ) { throw new ArgumentNullException( "subThread" ); }

			this.subThread = subThread;

			this.SizeChanged += new EventHandler( this.UpdateSubControl );
			this.Disposed += new EventHandler( this.AsyncControl_Disposed );
			this.ParentChanged += new EventHandler( this.UpdateParent );
		}


		#region SubControl
		/// <summary>
		/// 実際の表示を行うコントロールを取得します。
		/// </summary>
		protected T SubControl { get { return subControl; } }
		/// <summary>
		/// <see cref="UIThread"/>クラスの<see cref="UIThread.SynchronizeInvoke"/>プロパティと等価です。
		/// </summary>
		protected ISynchronizeInvoke SubThread { get { return this.subThread.SynchronizeInvoke; } }

		/// <summary>
		/// 表示用コントロールを生成します。
		/// 表示するタイミングで自動で呼び出されるので、呼び出す必要はありません。
		/// </summary>
		protected void CreateSubControl()
		{
			if ( this.subForm != null ) return;

			this.subControl = new T();
			this.subForm = new AsyncControlForm();
			// Activation changes of the sub form go straight to the display-thread step, because
			// UpdateSubControl_End keeps an active sub form visible even when the owner form is
			// inactive.
			this.subForm.Activated += new EventHandler( this.UpdateSubControl_Begin );
			this.subForm.Deactivate += new EventHandler( this.UpdateSubControl_Begin );

			this.subControl.Dock = DockStyle.Fill;
			this.subForm.Controls.Add( this.subControl );
			this.subControl.Visible = true;

			this.ActivateOwnerForm();
		}

		void AsyncControl_Disposed( object sender, EventArgs e )
		{
			// Set before UpdateParent so the ancestor handlers are removed but not added again,
			// and the update that follows makes the display thread dispose the sub form.
			this.isDisposed = true;
			this.UpdateParent();
		}
		#endregion
		#region Parent and Visibility変更トリガ
		void UpdateParent( object sender, EventArgs e )
		{
			this.UpdateParent();
		}
		void UpdateParent()
		{
			foreach ( Control control in this.controls ) {
				control.ParentChanged -= new EventHandler( this.UpdateParent );
				control.VisibleChanged -= new EventHandler( this.UpdateSubControl );
				control.Move -= new EventHandler( this.UpdateSubControl );
			}
			if ( this.form != null ) {
				this.form.Activated -= new EventHandler( this.UpdateSubControl );
				this.form.Deactivate -= new EventHandler( this.UpdateSubControl );
			}
			this.controls.Clear();
			if ( this.isDisposed == false ) {
				for ( Control control = this; control != null; control = control.Parent ) {
					this.controls.Add( control );
				}
				// Null while the top level is not a Form, such as before this control is parented;
				// CalcSubControlVisible then reports hidden.
				this.form = this.TopLevelControl as Form;

				foreach ( Control control in this.controls ) {
					control.ParentChanged += new EventHandler( this.UpdateParent );
					control.VisibleChanged += new EventHandler( this.UpdateSubControl );
					control.Move += new EventHandler( this.UpdateSubControl );
				}
				if ( this.form != null ) {
					this.form.Activated += new EventHandler( this.UpdateSubControl );
					this.form.Deactivate += new EventHandler( this.UpdateSubControl );
				}
			}
			this.UpdateSubControl();
		}
		#endregion
		#region サブコントロールの状態を更新。
		void UpdateSubControl( object sender, EventArgs e )
		{
			this.UpdateSubControl();
		}
		/// <summary>
		/// 表示コントロールの状態を表示用UIThread上で更新するように指示します。
		/// </summary>
		void UpdateSubControl()
		{
			lock ( this.lockObject ) {
				// The snapshot is refreshed even while an update is pending, so the pending update
				// applies the newest values rather than the ones that triggered it.
				this.isVisible = this.CalcSubControlVisible();

				if ( this.Parent == null ) {
					this.boundsInScreen = this.Bounds;
				} else {
					this.boundsInScreen = this.Parent.RectangleToScreen( this.Bounds );
				}
				if ( this.isModify ) {
					return;
				}
				this.isModify = true;
			}
			// Posted outside the lock, so the owning thread never holds it while queuing work for
			// the display thread.
			this.subThread.SynchronizeInvoke.BeginInvoke( new MethodT( this.UpdateSubControl_Begin ), null );
		}

		// イベントハンドラ
		void UpdateSubControl_Begin( object sender, EventArgs e )
		{
			this.UpdateSubControl_Begin();
		}

		// 表示用UIThread上で呼び出されます。
		// UpdateSubControl命令を呼ぶと、表示UIThread上で呼び出されます。Doイベントをまとめます。
		void UpdateSubControl_Begin()
		{
			if ( this.isDisposed ) {	//	Disposedフラグが立っている場合は破棄する。
				this.DisposeSubControl();
				return;
			}
			if ( this.subTimer == null ) {
				// 更新処理をまとめるため、タイマーで遅らせて実行する。
				this.subTimer = new Timer();
				this.subTimer.Interval = 1;
				this.subTimer.Tick += new EventHandler( this.UpdateSubControl_End );
			}
			this.subTimer.Enabled = true;
		}

		// 表示用のUIThread上で呼び出されます。
		void UpdateSubControl_End( object sender, EventArgs e )
		{
			this.subTimer.Enabled = false;
			// 表示状態, 座標をGet
			bool isVisible = false;
			Rectangle boundsInScreen;
			lock ( this.lockObject ) {
				// 表示を削除する
				if ( isDisposed ) {
					this.DisposeSubControl();
					return;
				}
				isVisible = this.isVisible;
				boundsInScreen = this.boundsInScreen;
				// Cleared in the same locked block that reads the snapshot, so a change arriving
				// after this point posts a fresh update instead of being dropped.
				this.isModify = false;

				if ( this.form != null ) {
					// Form.ActiveForm is application-wide. While the owner form is inactive, the
					// sub form stays shown only if it is itself the active form, for example when
					// focus is inside the hosted control.
					Form activeForm = Form.ActiveForm;
					if ( this.form != activeForm ) {
						//	自分のフォームの中のコントロールがアクティブになった場合のみ表示する。
						if ( this.subForm == activeForm ) {
							isVisible = true;
						} else {
							isVisible = false;
						}
					}
				}
			}
			//	サブコントロールを生成
			if ( this.subForm == null ) {
				if ( isVisible == false ) {
					return;
				}
				this.CreateSubControl();
			}
			// Visibilityをまず設定すると、表示するときにWindowsが適当に座標をいじる危険性がある。
			// 表示座標を設定してから表示する。
			if ( isVisible == false ) {
				this.subForm.Visible = false;
			}
			this.subForm.Bounds = boundsInScreen;
			if ( isVisible && this.subForm.Visible == false ) {
				// 表示処理
				this.subForm.TopMost = false;
				this.subForm.TopMost = true;
				this.subForm.Visible = true;
				this.ActivateOwnerForm();
			}
		}

		// 破棄処理
		void DisposeSubControl()
		{
			if ( this.subForm != null ) {
				// Disposed on the display thread; clearing the fields lets CreateSubControl build
				// a fresh form if it is called again.
				this.subForm.Dispose();
				this.subForm = null;
				this.subControl = null;
			}
			if ( this.subTimer != null ) {
				this.subTimer.Dispose();
				this.subTimer = null;
			}
		}

		bool CalcSubControlVisible()
		{
			if ( this.form == null ) {	//	フォーム付ていない。
				return false;
			}

			// One hidden entry, whether this control or any ancestor, hides the sub form.
			foreach ( Control control in this.controls ) {
				if ( control.Visible == false ) {  //	見えない。
					return false;
				}
			}
			return true;
		}
		void ActivateOwnerForm()
		{
			// The activation is posted to the owner form's thread and checks Created again when it
			// runs; any exception from posting is swallowed.
			try {
				// エラーになるかもしれないので
				MethodT method = new MethodT( () => {
					if ( this.form != null && this.form.Created ) {
						this.form.Activate();
					}
				} );
				if ( this.form != null && this.form.Created ) {
					this.form.BeginInvoke( method );
				}
			} catch {
			}
		}
		#endregion
	}
}
