/*
 * Base for a program hosted by an AppServer: the constructor builds the server through the derived
 * class and forwards its Init, InvokeCommand, Exit and QueryStopWorks events to overridable hooks.
 * Run hands the command-line arguments to the server. Commands arriving later are checked for the
 * exit switch before they reach OnInvokeCommand.
 */
using System;
using QuaveZa.Threading;
using System.Runtime.Remoting.Channels.Ipc;
using QuaveZa.Remoting;

namespace QuaveZa.Framework.AppServer
{
    public abstract class AppServerProgramBase
    {
        protected readonly AppServer server;
        private IBGThreads bg;

        protected AppServerProgramBase()
        {
            // CreateAppServer runs from this base constructor, before any derived constructor
            // body, so it must not rely on fields that body sets.
            server = CreateAppServer();
            server.Init += server_Init;
            server.InvokeCommand += server_InvokeCommand;
            server.Exit += server_Exit;
            server.QueryStopWorks += server_QueryStopWorks;
        }

        protected abstract AppServer CreateAppServer();

        protected virtual void Run(string[] args)
        {
            Action<AppServer.IActionTarget> action = (target) =>
            {
                target.SendCommand(args);
            };

            // The match is exact and case-sensitive on a whole argument, since Array.IndexOf
            // compares with Equals; "-exit" does not count.
            if (IsExitCommand(args))
            {
                server.Run(AppServer.RunModes.SendCommand, action, TimeSpan.FromSeconds(30d));
                return;
            }

            server.Run(AppServer.RunModes.Auto, action);
        }

        #region server event handler

        private void server_Init(object sender, EventArgs e)
        {
            // Until Init fires, bg is null, so BGThread returns null to anyone asking earlier.
            bg = new BGThreads(server.MainThread);

            OnInit();
        }

        private void server_InvokeCommand(object sender, InvokeCommandEvnetArgs e)
        {
            if (IsExitCommand(e.Arguments))
            {
                Shutdown();
                return;
            }

            OnInvokeCommand(e);
        }

        private void server_QueryStopWorks(object sender, EventArgs e)
        {
            OnQueryStopWorks();
        }

        private void server_Exit(object sender, EventArgs e)
        {
            OnExit();
        }

        #endregion

        protected virtual void OnInit()
        {
        }

        protected abstract void OnInvokeCommand(InvokeCommandEvnetArgs e);

        protected virtual void OnQueryStopWorks()
        {
        }

        protected virtual void OnExit()
        {
        }

        protected virtual bool IsExitCommand(string[] args)
        {
            return Array.IndexOf(args, "-Exit") != -1;
        }

        public IMainThread MainThread
        {
            get { return server.MainThread; }
        }

        public IBGThreads BGThread
        {
            get { return bg; }
        }

        public void Shutdown()
        {
            server.Shutdown();
        }
    }
}
