using System;
using System.Collections.Generic;
using QuaveZa.Framework.AppServer;
using QuaveZa.Threading;
using Rekisa.Forms;

namespace Rekisa
{
	/// <summary>
	/// The program: one running instance that opens a window per command line. A later start
	/// hands its command line to the running one; -Exit ends it.
	/// </summary>
	public class Program : AppServerProgramBase
	{
		readonly List<MainForm> forms = new List<MainForm>();
		RekisaConfig config = RekisaConfig.Load();

		[STAThread]
		static void Main(string[] args)
		{
			new Program().Run(args);
		}

		protected override AppServer CreateAppServer()
		{
			return new AppServer(new AppThreads_WinForms());
		}

		/// <summary>プログラム全体の設定。設定すると保存されます。</summary>
		public RekisaConfig Config
		{
			get { return this.config; }
			set
			{
				this.config = value;
				this.config.Save();
				this.server.Config = value.AppServer;
			}
		}

		protected override void OnInit()
		{
			this.server.Config = this.config.AppServer;
		}

		protected override void OnInvokeCommand(InvokeCommandEvnetArgs e)
		{
			// Relative paths of the command line are taken from the directory it was given in.
			Environment.CurrentDirectory = e.CurrentDirectory;
			this.OpenWindow(e.Arguments);
		}

		/// <summary>Closes every window; each saves its history and settings as it closes.</summary>
		protected override void OnQueryStopWorks()
		{
			foreach (MainForm form in this.forms.ToArray())
			{
				form.Close();
			}
		}

		public void NewWindow()
		{
			this.OpenWindow(new string[0]);
		}

		void OpenWindow(string[] args)
		{
			// Active while any window is open; after the last one the server's exit mode applies.
			MainForm form = new MainForm(this, args);
			this.forms.Add(form);
			this.server.IsActive = true;
			form.Closed += delegate
			{
				this.forms.Remove(form);
				this.server.IsActive = this.forms.Count != 0;
			};
		}
	}
}
