/*
 * Wraps log4net: GetLogger hands each class an ILogger named after it, and setFile points the
 * whole repository at one log file. setFile replaces any earlier output setup, so the latest call
 * decides the file and the level.
 */
using System;
using System.Diagnostics;
using log4net.Appender;
using log4net.Core;
using log4net.Layout;
using log4net.Repository.Hierarchy;

namespace Common
{
    /// <summary>
    /// log4net によるロガーの取得とログ出力先の設定
    /// </summary>
    public static class LogManager
    {
        /// <summary>
        /// 呼び出し元クラスのロガーを取得する
        /// </summary>
        public static ILogger GetLogger()
        {
            // Frame 1 is the method that called GetLogger, so the logger is named after the type
            // that declares that method.
            Type caller = new StackFrame(1, false).GetMethod().DeclaringType;
            return new Logger(log4net.LogManager.GetLogger(caller));
        }

        /// <summary>
        /// ログをファイルへ出力する
        /// </summary>
        /// <param name="debug">true ならデバッグログも出力する</param>
        /// <param name="path">ログファイルパス</param>
        public static void setFile(bool debug, string path)
        {
            var hierarchy = (Hierarchy)log4net.LogManager.GetRepository(typeof(LogManager).Assembly);
            var layout = new PatternLayout("%date [%thread] %-5level %logger - %message%newline%exception");
            layout.ActivateOptions();
            // MinimalLock opens the file only while writing each entry, so other processes can
            // open it between writes.
            var appender = new FileAppender { File = path, AppendToFile = true, Layout = layout, LockingModel = new FileAppender.MinimalLock() };
            appender.ActivateOptions();
            // Existing appenders are removed first, so calling setFile again switches files
            // instead of writing to both.
            hierarchy.Root.RemoveAllAppenders();
            hierarchy.Root.AddAppender(appender);
            // Info drops Debug entries, while Debug lets every level through.
            hierarchy.Root.Level = debug ? Level.Debug : Level.Info;
            // Marks the repository as configured so log4net writes through the appender added in
            // code.
            hierarchy.Configured = true;
        }

        /// <summary>
        /// Adapter that forwards every ILogger call unchanged to the wrapped log4net logger.
        /// </summary>
        private class Logger : ILogger
        {
            private readonly log4net.ILog log;

            internal Logger(log4net.ILog log)
            {
                this.log = log;
            }

            public void Debug(object message) { log.Debug(message); }
            public void DebugFormat(string format, params object[] args) { log.DebugFormat(format, args); }
            public void Info(object message) { log.Info(message); }
            public void Info(object message, Exception e) { log.Info(message, e); }
            public void InfoFormat(string format, params object[] args) { log.InfoFormat(format, args); }
            public void Warn(object message, Exception e) { log.Warn(message, e); }
            public void Error(object message) { log.Error(message); }
            public void Error(object message, Exception e) { log.Error(message, e); }
            public void ErrorFormat(string format, params object[] args) { log.ErrorFormat(format, args); }
        }
    }
}
