/*
 * Runs a delegate on its own thread and reports how it ended through one of three events, all
 * raised on that worker thread. The caller subscribes to OnComplete, OnError or OnCancel and then
 * calls Start. The work delegate receives the task itself and the parameter, so it can watch
 * Canceller and leave results in Container. Cancell signals the token and aborts the parameter
 * when it is a WCF communication object, which is closed or aborted when the run ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;

namespace Common
{
    /// <summary>
    /// 別スレッドで実行し、キャンセルできる処理
    /// </summary>
    /// <typeparam name="T">処理に渡す値（サービスクライアントなど）の型</typeparam>
    public class CancellableTask<T>
    {
        private readonly Action<CancellableTask<T>, T> work;

        private readonly T param;

        /// <summary>
        /// 処理結果などを受け渡す入れ物
        /// </summary>
        public object Container { get; set; }

        /// <summary>
        /// キャンセル通知
        /// </summary>
        public CancellationTokenSource Canceller { get; } = new CancellationTokenSource();

        /// <summary>
        /// 処理が終わったか（正常終了・エラー・キャンセルのいずれでも true）
        /// </summary>
        public bool IsCompleted { get; private set; }

        /// <summary>
        /// 正常終了時のイベント
        /// </summary>
        public event Action<CancellableTask<T>, T> OnComplete;

        /// <summary>
        /// エラー終了時のイベント
        /// </summary>
        public event Action<CancellableTask<T>, T, IList<Exception>> OnError;

        /// <summary>
        /// キャンセル時のイベント
        /// </summary>
        public event Action<CancellableTask<T>, T> OnCancel;

        /// <summary>
        /// When T is a reference type, param is null here and the final close does nothing.
        /// </summary>
        public CancellableTask(Action<CancellableTask<T>, T> work)
            : this(work, default(T))
        {
        }

        /// <param name="work">処理</param>
        /// <param name="param">処理に渡す値。通信オブジェクトなら終了時に閉じる</param>
        public CancellableTask(Action<CancellableTask<T>, T> work, T param)
        {
            this.work = work;
            this.param = param;
        }

        /// <summary>
        /// 別スレッドで処理を開始する
        /// </summary>
        /// <param name="isBackground">true ならアプリケーションの終了を妨げないバックグラウンドスレッドで実行する</param>
        public void Start(bool isBackground)
        {
            new Thread(Run) { IsBackground = isBackground }.Start();
        }

        /// <summary>
        /// 処理をキャンセルする。実行中の通信は中断する
        /// </summary>
        public void Cancell()
        {
            // The token is cancelled before the abort so that, when the aborted call throws inside
            // work, Run already sees IsCancellationRequested and raises OnCancel rather than
            // OnError.
            Canceller.Cancel();
            (param as ICommunicationObject)?.Abort();
        }

        private void Run()
        {
            try
            {
                work(this, param);
                IsCompleted = true;
                OnComplete?.Invoke(this, param);
            }
            catch (Exception e)
            {
                IsCompleted = true;
                // Any exception thrown after cancellation was requested counts as a cancellation,
                // whatever its type.
                if (Canceller.IsCancellationRequested)
                {
                    OnCancel?.Invoke(this, param);
                }
                else
                {
                    var aggregate = e as AggregateException;
                    // An AggregateException is flattened so nested aggregates give one list of
                    // their inner exceptions; any other exception becomes a one-item list.
                    OnError?.Invoke(this, param, aggregate != null ? aggregate.Flatten().InnerExceptions.ToList() : new List<Exception> { e });
                }
            }
            finally
            {
                close(param as ICommunicationObject);
            }
        }

        private static void close(ICommunicationObject client)
        {
            if (client == null)
            {
                return;
            }
            try
            {
                // Close is tried only on an open channel; any other state goes straight to Abort,
                // and a Close that throws falls back to Abort too.
                if (client.State == CommunicationState.Opened)
                {
                    client.Close();
                }
                else
                {
                    client.Abort();
                }
            }
            catch (Exception)
            {
                client.Abort();
            }
        }
    }
}
