using System.Windows.Forms;

namespace QuaveZa.Forms
{
	/// <summary>
	/// An invisible form that gives a thread a window handle for BeginInvoke; closing it ends
	/// the Application.Run that shows it.
	/// </summary>
	public class UIThreadForm : Form
	{
		public UIThreadForm()
		{
			this.ShowInTaskbar = false;
			this.FormBorderStyle = FormBorderStyle.None;
		}

		protected override void SetVisibleCore( bool value )
		{
			// The handle is made on the first Show, but the window is never mapped.
			if( !this.IsHandleCreated ) this.CreateHandle();
			base.SetVisibleCore( false );
		}
	}
}
