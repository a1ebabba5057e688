/*
 * Makes one process per server name the server and turns later starts into clients that pass their
 * command to it. Run takes the sync mutex and then tries the server mutex: the winner runs the
 * main loop through IAppThreads, while the others hand the action a target that sends through
 * ICmdTransfer and may wait for the server to end. The sync mutex is held from the start of Run
 * until the server receives commands, and is taken again before it stops receiving them, so a
 * client never sends into a server that is starting or stopping. While the loop runs, commands
 * reach the main thread as InvokeCommand, and an inactive server shuts itself down as Config's
 * exit mode says.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using QuaveZa.Threading;

namespace QuaveZa.Framework.AppServer
{
    /// <summary>初回起動と、２回目の起動回避と、２回目起動以後各コマンドの待機動作を管理する。</summary>
    public class AppServer
    {
        #region Event

        /// <summary>起動する時に発生する。</summary> 
        public event EventHandler Init
        {
            // MethodImplOptions.Synchronized makes add and remove lock this instance, as in the
            // other three events.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.init += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.init -= value;
            }
        }

        /// <summary>コマンドの実行が予約された時に UI スレッドで発生する。</summary> 
        public event InvokeCommandEventHandler InvokeCommand
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.invokeCommand += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.invokeCommand -= value;
            }
        }

        /// <summary>終了指示が出される際発生する。</summary>
        /// <remarks>
        /// <p>
        /// このイベントで終了のキャンセルをすることができない。
        /// </p>
        /// <p>
        /// タスクを強制的に終了できる環境下でも、
        /// キャンセルすることができない場合は、
        /// 同期オブジェクトも無視してキャンセル処理を行うか、
        /// タスクを強制終了する等の方法を取るのが望ましい。
        /// </p>
        /// </remarks> 
        public event EventHandler QueryStopWorks
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.queryStopWorks += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.queryStopWorks -= value;
            }
        }

        /// <summary>終了される時に発生する。</summary> 
        public event EventHandler Exit
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.exit += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.exit -= value;
            }
        }

        #endregion // Event
        #region Constructor



        /// <summary>作成する。</summary>
        public AppServer(IAppThreads threads)
            : this(AppServer.GetDefaultServerName(), threads, CmdTransfer_Ipc.GetDefaultInstance())
        {
        }

        /// <summary>既知の値で作成する。</summary>
        public AppServer(string serverName, IAppThreads threads, ICmdTransfer cmdTransfer)
        {
            if (serverName == null)
            {
                throw new ArgumentNullException("serverName");
            }

            if (threads == null)
            {
                throw new ArgumentNullException("threads");
            }

            if (cmdTransfer == null)
            {
                throw new ArgumentNullException("cmdTransfer");
            }

            this.threads = threads;
            this.cmdTransfer = cmdTransfer;
            // Both mutex names derive from serverName, so processes built with the same name share
            // them.
            this.syncMutex = new MutexEx(serverName + "_sync");
            this.serverMutex = new MutexEx(serverName + "_server");
        }



        #endregion Constructor
        #region Method



        /// <summary>
        /// 自動的に動作を決めて引数のコマンドを実行する。
        /// </summary>
        public void Run(string[] args)
        {
            if (args == null)
            {
                throw new ArgumentNullException("args");
            }

            this.Run(
                RunModes.Auto,
                target =>
                {
                    target.SendCommand(args);
                });
        }

        /// <summary>
        /// モードに合わせて実行する。
        /// 全ての戻り値について、プロセス起動時の Mutex の解除は行われているのを保障する。
        /// </summary>
        /// <param name="mode">必要な起動形式に合わせて起動できなかった場合は、None を返す。</param>
        /// <param name="action">コマンドを送信する動作をデリゲートで渡す。</param>
        /// <returns>どう処理されたかを返す。</returns>
        public RunResult Run(RunModes mode, Action<IActionTarget> action)
        {
            return this.Run(mode, action, null);
        }

        /// <summary>
        /// モードに合わせて実行する。
        /// 全ての戻り値について、プロセス起動時の Mutex の解除は行われているのを保障する。
        /// </summary>
        /// <param name="mode">必要な起動形式に合わせて起動できなかった場合は、None を返す。</param>
        /// <param name="action">コマンドを送信する動作をデリゲートで渡す。</param>
        /// <param name="waitForExitTimeout">引数 action で送信したコマンドの送信先プロセスの終了を待つ時間。null なら待たない。</param>
        /// <returns>どう処理されたかを返す。</returns>
        public RunResult Run(RunModes mode, Action<IActionTarget> action, TimeSpan? waitForExitTimeout)
        {
            if (action == null)
            {
                throw new ArgumentNullException("action");
            }

            // Kept for threads_Startup, which runs it inside the main loop with a local target.
            this.action = action;

            IWait waitForExit = null;
            // Held until threads_Startup releases it on the server, or until the finally below on
            // a client, so startup, sending and exit do not overlap.
            this.syncMutex.Lock();

            try
            {
                // Whoever takes this mutex is the server and holds it until the main loop ends.
                bool isServer = this.serverMutex.TryLock();
                if (isServer)
                {
                    // In SendCommand mode a process that would have become the server does
                    // nothing; the finally releases both mutexes.
                    if (mode == RunModes.SendCommand)
                    {
                        return RunResult.None;
                    }

                    this.threads.Startup += this.threads_Startup;
                    this.threads.Exit += this.threads_Exit;

                    // Blocks for the whole life of the main loop; threads_Startup and threads_Exit
                    // run inside this call.
                    this.threads.Run();

                    this.threads.Startup -= this.threads_Startup;
                    this.threads.Exit -= this.threads_Exit;

                    return RunResult.Server;
                }
                else
                {
                    if (mode == RunModes.Server)
                    {
                        return RunResult.None;
                    }

                    // Sent while the sync mutex is held, so the server cannot begin its exit in
                    // the middle of the send.
                    action(new RemoteActionTarget(this.cmdTransfer));

                    if (waitForExitTimeout != null)
                    {
                        // Obtained before the mutexes are released, so the wait covers the server
                        // from the moment the command was sent.
                        waitForExit = this.cmdTransfer.GetWaitForExit();
                    }
                }
            }
            finally
            {
                // On the server, threads_Exit ends holding the sync mutex, and on a client Run
                // took it, so both paths release here; IsLocked skips a mutex not held, such as
                // the sync mutex after a failed startup already released it.
                if (this.serverMutex.IsLocked)
                {
                    this.serverMutex.Unlock();
                }

                if (this.syncMutex.IsLocked)
                {
                    this.syncMutex.Unlock();
                }
            }


            if (waitForExitTimeout == null)
            {
                return RunResult.Remote;
            }
            else
            {
                if (waitForExit == null)
                {
                    // Without a wait object, taking the server mutex within the timeout shows the
                    // server has let it go; it is freed at once because this process is not the
                    // server.
                    if (this.serverMutex.TryLock(waitForExitTimeout.Value))
                    {
                        this.serverMutex.Unlock();
                        return RunResult.RemoteExit;
                    }
                    else
                    {
                        return RunResult.Remote;
                    }
                }
                else
                {
                    using (waitForExit)
                    {
                        if (waitForExit.WaitOne(waitForExitTimeout.Value))
                        {
                            return RunResult.RemoteExit;
                        }
                        else
                        {
                            return RunResult.Remote;
                        }
                    }
                }
            }
        }



        /// <summary>
        /// Brings the server up inside the main loop: Init, then the caller's action with a target
        /// that raises InvokeCommand locally, then command reception, then auto-exit scheduling. If
        /// a step throws, the completed steps are undone in reverse, QueryStopWorks and Exit are
        /// raised only if Init was, and the exception is rethrown.
        /// </summary>
        void threads_Startup(object sender, EventArgs e)
        {
            bool isFireInit = false;
            bool isComServer = false;
            try
            {
                if (this.init != null)
                {
                    this.init(this, e);
                }
                isFireInit = true;

                this.action(new CurrentActionTarget(this));

                this.cmdTransfer.CommandReserved += this.cmdTransfer_CommandReserved;
                this.cmdTransfer.ServerInit();
                isComServer = true;

                this.inMainLoop = true;
                this.UpdateExit();
            }
            catch
            {
                if (isComServer)
                {
                    this.cmdTransfer.ServerExit();
                    this.cmdTransfer.CommandReserved -= this.cmdTransfer_CommandReserved;
                }

                if (isFireInit)
                {
                    if (this.queryStopWorks != null)
                    {
                        this.queryStopWorks(this, EventArgs.Empty);
                    }

                    if (this.exit != null)
                    {
                        this.exit(this, EventArgs.Empty);
                    }
                }

                throw;
            }
            finally
            {
                // Releases the sync mutex taken in Run, whether startup succeeded or not, so
                // waiting clients can now send.
                this.syncMutex.Unlock();
            }
        }

        /// <summary>
        /// inMainLoop is cleared first so UpdateExit schedules nothing more. The sync mutex is
        /// polled every lockWait while the main thread keeps working, so a client mid-send can
        /// finish; queued work then drains before reception stops and Exit is raised. The mutex
        /// stays held for Run's finally to release.
        /// </summary>
        void threads_Exit(object sender, EventArgs e)
        {
            this.inMainLoop = false;

            if (this.queryStopWorks != null)
            {
                this.queryStopWorks(this, EventArgs.Empty);
            }

            while (!this.syncMutex.TryLock())
            {
                this.threads.MainThread.WaitForNext(this.lockWait);
            }

            this.threads.MainThread.WaitForIdle();
            this.cmdTransfer.ServerExit();

            if (this.exit != null)
            {
                this.exit(this, EventArgs.Empty);
            }
        }



        /// <summary>終了する。</summary>
        public void Shutdown()
        {
            // Takes the sync mutex only if it is free, without waiting, and goes on either way;
            // the isShutdown flag makes repeat calls return here.
            this.syncMutex.TryLock();
            if (this.isShutdown)
                return;

            this.isShutdown = true;
            this.threads.Shutdown();
        }



        /// <summary>メインスレッドを取得する。</summary> 
        public IMainThread MainThread { get { return this.threads.MainThread; } }

        /// <summary>設定を取得または設定する。</summary> 
        public AppServerConfig Config { get { return this.config; } set { this.config = value; this.UpdateExit(); } }

        /// <summary>操作可能な状態であることを指定する。</summary> 
        /// <remarks>
        /// 操作可能ではない時は、Config の ExitMode に合わせて終了を予約する。
        /// </remarks>
        public bool IsActive
        {
            get
            {
                return this.isActive;
            }
            set
            {
                if (this.isActive == value)
                    return;

                this.isActive = value;
                this.UpdateExit();
            }
        }

        internal static string GetDefaultPortName()
        {
            return AppServer.GetDefaultServerName();
        }

        internal static string GetDefaultServerName()
        {
            // The name combines the application domain name, a hash of its base directory, the
            // session and the user, so only starts that match in all four share one server.
            var d = AppDomain.CurrentDomain;
            var p = Process.GetCurrentProcess();
            int s = 0;
            // Reading SessionId can throw, in which case session 0 is used.
            try { s = p.SessionId; } catch { }
            return string.Format(
                "{0}_{1}_{2}_{3}",
                d.FriendlyName,
                d.BaseDirectory.GetHashCode(),
                s,
                Environment.UserName
            );
        }



        /// <summary>
        /// Cancels any pending auto exit before the handlers run, then reconsiders exit after they
        /// may have changed IsActive or Config.
        /// </summary>
        void RaiseInvokeCommandEvent(InvokeCommandEvnetArgs args)
        {
            this.CancelShutdownTimer();

            if (this.invokeCommand != null)
            {
                this.invokeCommand(this, args);
            }

            this.UpdateExit();
        }

        void cmdTransfer_CommandReserved(object sender, InvokeCommandEvnetArgs args)
        {
            // Reception may report on another thread, so raising the event is queued onto the main
            // thread.
            this.MainThread.QueueWorkAsync(() => this.RaiseInvokeCommandEvent(args));
        }



        /// <summary>
        /// Does nothing before the loop runs or once shutdown has begun. Otherwise it drops any
        /// pending exit and, if not active, schedules one: ExitMode Exit right away, ExitDelay
        /// after Config.ExitDelay (with a 5 second delay, 5 seconds later), and any other mode
        /// nothing.
        /// </summary>
        void UpdateExit()
        {
            if (!this.inMainLoop || this.isShutdown)
                return;
            this.CancelShutdownTimer();

            if (this.isActive)
                return;

            switch (this.config.ExitMode)
            {
                case AppServer_ExitMode.Exit:
                    this.shutdownTimer = this.MainThread.QueueWorkAt(this.ShutdownByAutoTimer, TimeSpan.FromMilliseconds(0), false);
                    break;
                case AppServer_ExitMode.ExitDelay:
                    this.shutdownTimer = this.MainThread.QueueWorkAt(this.ShutdownByAutoTimer, this.config.ExitDelay, false);
                    break;
            }
        }

        void CancelShutdownTimer()
        {
            if (this.shutdownTimer == null)
                return;

            this.shutdownTimer.Cancel();
            this.shutdownTimer = null;
        }

        /// <summary>
        /// The timer only queues the real check at idle level, so work already waiting on the main
        /// thread runs first.
        /// </summary>
        void ShutdownByAutoTimer()
        {
            this.MainThread.QueueWork(this.ShutdownByAuto, WorkLevels.Idle);
        }

        void ShutdownByAuto()
        {
            // Work done while waiting may have made the server active again.
            if (this.IsActive)
                return;

            // A client holding the sync mutex is mid-send, so instead of shutting down under it
            // the check is retried after lockWait.
            if (this.syncMutex.TryLock())
            {
                this.Shutdown();
            }
            else
            {
                this.shutdownTimer = this.MainThread.QueueWorkAt(this.ShutdownByAutoTimer, this.lockWait, false);
            }
        }



        #endregion

        #region Types



        /// <summary>コマンドの送信先。</summary>
        public interface IActionTarget
        {
            /// <summary>コマンドを送信する。</summary>
            void SendCommand(string[] args);
        }

        /// <summary>起動形式。</summary>
        public enum RunModes
        {
            /// <summary>サーバーとしてのみ起動する。</summary>
            Server = 0,

            /// <summary>起動中のサーバーへのコマンド送信のみ行う。</summary>
            SendCommand = 1,

            /// <summary>自動的に決める。</summary>
            Auto = 2,
        }

        /// <summary>処理結果。</summary>
        public enum RunResult
        {
            /// <summary>何もしなかった。</summary>
            None = 0,

            /// <summary>サーバーとして動作した。</summary>
            Server = 1,

            /// <summary>サーバーへコマンドを送信した。</summary>
            Remote = 2,

            /// <summary>サーバーへコマンドを送信し、その終了を確認した。</summary>
            RemoteExit = 3,
        }



        #endregion // Types
        #region private



        /// <summary>
        /// Client-side target that hands the arguments to ICmdTransfer for the running server.
        /// </summary>
        class RemoteActionTarget
            : IActionTarget
        {
            public RemoteActionTarget(ICmdTransfer cmdTransfer)
            {
                this.cmdTransfer = cmdTransfer;
            }



            public void SendCommand(string[] args)
            {
                this.cmdTransfer.SendCommand(new InvokeCommandEvnetArgs(args));
            }



            readonly ICmdTransfer cmdTransfer;
        }



        /// <summary>
        /// Server-side target that raises InvokeCommand directly in this process, used for the
        /// server's own start arguments.
        /// </summary>
        class CurrentActionTarget
            : IActionTarget
        {
            public CurrentActionTarget(AppServer server)
            {
                this.server = server;
            }



            public void SendCommand(string[] args)
            {
                this.server.RaiseInvokeCommandEvent(new InvokeCommandEvnetArgs(args));
            }



            readonly AppServer server;
        }



        #endregion // private
        #region SourceField



        readonly IAppThreads threads;
        readonly ICmdTransfer cmdTransfer;
        MutexEx syncMutex;
        MutexEx serverMutex;
        /// <summary>
        /// True from the end of startup until threads_Exit begins; UpdateExit acts only while it is
        /// set.
        /// </summary>
        bool inMainLoop;
        bool isShutdown;
        bool isActive;
        /// <summary>
        /// Pending auto-exit work, or null when none is scheduled.
        /// </summary>
        ICancelable shutdownTimer;
        AppServerConfig config = new AppServerConfig();
        Action<IActionTarget> action;
        /// <summary>
        /// Retry interval for taking the sync mutex during exit and auto shutdown.
        /// </summary>
        TimeSpan lockWait = TimeSpan.FromMilliseconds(100);



        /// <summary>
        /// Backing delegates for the public events, which the class reads directly when raising
        /// them.
        /// </summary>
        event EventHandler init;
        event InvokeCommandEventHandler invokeCommand;
        event EventHandler queryStopWorks;
        event EventHandler exit;



        #endregion // SourceField
    }
}
