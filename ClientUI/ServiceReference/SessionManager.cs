/*
 * Keeps one process-wide table of logged-in sessions, keyed by the ID the server returns at login.
 * CreateOpenTask makes a Session from the connection settings and returns a task that logs in. On
 * success the task registers the session under the new ID and publishes the ID in Container. Other
 * code looks sessions up with getSession, and Close removes the entry and logs out. Every read and
 * write of the table is done under a lock on the dictionary, so calls from different threads do
 * not interleave.
 */
using Client.ServiceReference.TMSSys;
using Common;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Client.ServiceReference
{
    /// <summary>
    /// ログイン中のセッションを管理する
    /// </summary>
    public class SessionManager
    {
        private static ILogger logger = LogManager.GetLogger();

        private static readonly SessionManager instance = new SessionManager();

        /// <summary>
        /// セッションID ごとのセッション
        /// </summary>
        private readonly Dictionary<string, Session> sessions = new Dictionary<string, Session>();

        private SessionManager()
        {
        }

        public static SessionManager getInstance()
        {
            return instance;
        }

        /// <summary>
        /// ログインするタスクを作成する。終了時、タスクの Container は新しいセッションの ID
        /// </summary>
        /// <param name="connection">接続設定</param>
        /// <param name="user">ユーザー名（ドメイン指定時は user@domain）</param>
        /// <param name="password">パスワード</param>
        public CancellableTask<ExplorerLoginServiceClient> CreateOpenTask(IServiceSetting connection, string user, string password)
        {
            var session = new Session(connection);
            Version ver = Assembly.GetExecutingAssembly().GetName().Version;
            return session.CreateClientTask<ExplorerLoginServiceClient>((task, client) =>
            {
                string sessionId = client.Login(user, password, new int[] { ver.Major, ver.Minor, ver.Build });
                lock (sessions)
                {
                    // The indexer overwrites an existing entry, so a repeated ID replaces the
                    // older session.
                    sessions[sessionId] = session;
                }
                task.Container = sessionId;
            });
        }

        /// <summary>
        /// セッションを取得する
        /// </summary>
        public Session getSession(string sessionId)
        {
            lock (sessions)
            {
                // An unknown or already closed ID makes the indexer throw KeyNotFoundException.
                return sessions[sessionId];
            }
        }

        /// <summary>
        /// ログアウトし、セッションを破棄する
        /// </summary>
        public void Close(string sessionId)
        {
            Session session;
            lock (sessions)
            {
                // An unknown or already closed ID returns quietly, so calling Close twice is
                // harmless.
                if (!sessions.TryGetValue(sessionId, out session))
                {
                    return;
                }
                // The entry is removed before the server call, so the session is gone locally even
                // when logout fails.
                sessions.Remove(sessionId);
            }
            // A new login client is built from the removed session's settings only for the logout
            // call.
            var client = session.CreateClient<ExplorerLoginServiceClient>();
            try
            {
                client.Logout(sessionId);
                client.Close();
            }
            catch (Exception e)
            {
                // Abort is used because a channel that failed cannot close normally; the failure
                // is only logged and not rethrown.
                client.Abort();
                logger.Warn("ログアウトに失敗しました", e);
            }
        }
    }
}
