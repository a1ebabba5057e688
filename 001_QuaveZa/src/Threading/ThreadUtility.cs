/*
 * Helpers for running work under thread constraints. InvokeInSTA runs a delegate on a new STA
 * thread, blocks until it ends, and rethrows its exception on the caller. The MutexLockScope
 * overloads wait on a mutex and return an IDisposable that releases it. BGThread queues its
 * result-processing method on a background worker at normal level.
 */
using System;
using System.Threading;

namespace QuaveZa.Threading
{
    /// <summary>
    /// スレッド関連に関するユーティリティメソッドを提供します。
    /// </summary>
    public class ThreadUtility
    {
        /// <summary>
        /// STAスレッドで処理を実行します。
        /// </summary>
        public static void InvokeInSTA(MethodT method)
        {
            if (method == null) throw new ArgumentNullException("method");
            // Set by the worker and read only after the wait, so the caller rethrows whatever the
            // method threw.
            Exception error = null;
            using (AutoResetEvent wait = new AutoResetEvent(false))
            {
                Thread thread = new Thread(delegate()
                {
                    try
                    {
                        method();
                    }
                    //本当に全ての例外を処理するので。
                    catch (Exception ex)
                    {
                        error = ex;
                    }
                    wait.Set();
                });
                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();
                // Blocks until the worker signals, which it does after either success or failure;
                // the event is disposed only after that.
                wait.WaitOne();
            }

            if (error != null)
            {
                throw error;
            }
        }
        /// <summary>
        /// 排他制御用 <see cref="Mutex"/>のロックを行います。
        /// </summary>
        public static IDisposable MutexLockScope(Mutex mutex)
        {
            if (mutex == null) throw new ArgumentNullException("mutex");
            // WaitOne with no timeout waits until the mutex is owned. The empty disposable covers
            // a false result, so callers can always use a using block.
            if (mutex.WaitOne())
            {
                return new Disposable(delegate()
                {
                    mutex.ReleaseMutex();
                });
            }
            else
            {
                return Disposable_Empty.Instance;
            }
        }
        /// <summary>
        /// 排他制御用 <see cref="Mutex"/> のロックを行います。
        /// </summary>
        /// <param name="name">ロックに使用する<see cref="Mutex"/>の名前。</param>
        public static IDisposable MutexLockScope(string name)
        {
            if (name == null) throw new ArgumentNullException("name");
            // Opens or creates the named mutex without taking ownership. The returned handle
            // releases the mutex only if the wait succeeded, and closes it in every case.
            Mutex mutex = new Mutex(false, name);
            bool locked = mutex.WaitOne();
            return new Disposable(delegate()
            {
                if (locked)
                {
                    mutex.ReleaseMutex();
                }
                mutex.Close();
            });
        }
    }
    /// <summary>
    /// <see cref="IAsyncThread"/>の処理の結果をメインスレッドで処理を実行する <see cref="BGThreadBase"/> の具体クラスです。
    /// </summary>
    public class BGThread : BGThreadBase
    {
        private readonly IAsyncThread bg;
        private readonly MethodT runWorks;
        public BGThread(IMainThread owner, IAsyncThread bg)
            : base(owner)
        {
            if (bg == null) throw new ArgumentNullException("bg");
            this.bg = bg;
            // The delegate is created once, so every QueryRunWorks queues the same instance.
            this.runWorks = RunWorks;
        }

        /// <summary>
        /// 非同期スレッドに結果処理を行う実行メソッドを登録します。
        /// </summary>
        protected override void QueryRunWorks()
        {
            bg.QueueWorkAsync(runWorks, WorkLevels.Normal);
        }
    }
}
