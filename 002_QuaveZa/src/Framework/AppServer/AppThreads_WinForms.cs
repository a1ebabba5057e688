/*
 * Runs the WinForms message loop for the application. Run shows a UIThreadForm, wraps it as the
 * main thread, raises Startup, runs the loop unless Shutdown has already been requested, raises
 * Exit, and then disposes everything in reverse order of creation.
 */
using System;
using System.Windows.Forms;
using QuaveZa.Forms;
using QuaveZa.Threading;

namespace QuaveZa.Framework.AppServer
{
	/// <summary>
	/// WinFormsのアプリケーションスレッドを表します。
	/// </summary>
	public class AppThreads_WinForms : IAppThreads
	{
		public AppThreads_WinForms()
		{
		}

		ApplicationContext appContext;
		UIThreadForm form;
		IMainThread mainThread;
		public void Run()
		{
			// Rejects a second Run while one is in progress; appContext is cleared again at the
			// end.
			if (appContext != null) throw new InvalidOperationException();
			Application.EnableVisualStyles();
			appContext = new ApplicationContext();
			form = new UIThreadForm();
			form.Show();
			// Created before Startup so that handlers can already use MainThread.
			mainThread = new FormThread(form);
			if (Startup != null) Startup(this, EventArgs.Empty);
			// If a Startup handler called Shutdown, the loop is skipped and the method goes
			// straight to Exit.
			if (!isShutdown)
			{
				Application.Run(appContext);
			}
			if (Exit != null) Exit(this, EventArgs.Empty);

			mainThread.Dispose();
			mainThread = null;
			form.Dispose();
			form = null;
			appContext.Dispose();
			appContext = null;
		}
		bool isShutdown;
		public void Shutdown()
		{
			isShutdown = true;
			// Needs Run to have created appContext first; before Run, appContext is null.
			appContext.ExitThread();
		}
		public IMainThread MainThread
		{
			get { return mainThread; }
		}
		public event EventHandler Startup;
		public event EventHandler Exit;
	}
}
