/*
 * A tool window with no control box, icon, size grip or taskbar button, placed at a manual
 * position, whose FormClosing handler cancels every close request, so any attempt to close it
 * leaves it open. A one-millisecond WinForms timer is created inside the components container, and
 * Dispose releases the container.
 */
using System.Windows.Forms;
using System.Drawing;
using QuaveZa.Drawing;
using System.Threading;

namespace QuaveZa.Forms
{
    /// <summary>
    /// 閉じることのできないツールウィンドウ形式のフォームです。
    /// </summary>
    internal class AsyncControlForm : Form
    {
        #region メンバ変数

        private System.ComponentModel.IContainer components;

        private System.Windows.Forms.Timer timer;

        #endregion

        #region Dispose

        /// <summary>Dispose( bool disposing ) のオーバーロード
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing && components != null  )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #endregion

        #region Windows フォーム デザイナで生成されたコード

        /// <summary>
        /// デザイナ サポートに必要なメソッドです。
        /// このメソッドの内容をコード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.timer = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();

            // timer
            this.timer.Interval = 1;

            // AsyncControlForm
            this.AutoScaleDimensions = new System.Drawing.SizeF(6,12);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ActiveBorder;
            this.ClientSize = new System.Drawing.Size(292,266);
            this.ControlBox = false;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AsyncControlForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.AsyncControlForm_FormClosing);

            this.ResumeLayout(false);
        }
        #endregion

        #region コンストラクタ

        /// <summary>
        /// 初期化を行います。
        /// </summary>
        public AsyncControlForm()
        {
            this.InitializeComponent();
        }

        /// <summary>フォームが閉じられようとした時に発生します。
        /// </summary>
        private void AsyncControlForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Cancel is set whatever the CloseReason, so closes started by the user and closes
            // started from code are both refused.
            e.Cancel = true;
        }

        #endregion
    }
}
