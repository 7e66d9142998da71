/*
 * Logging contract the code depends on instead of log4net directly; LogManager.GetLogger returns
 * an implementation that forwards each call to a log4net logger. The Format methods take composite
 * format strings with their arguments.
 */
using System;

namespace Common
{
    /// <summary>
    /// ログ出力インターフェース
    /// </summary>
    public interface ILogger
    {
        void Debug(object message);
        void DebugFormat(string format, params object[] args);
        void Info(object message);
        void Info(object message, Exception e);
        void InfoFormat(string format, params object[] args);
        void Warn(object message, Exception e);
        void Error(object message);
        void Error(object message, Exception e);
        void ErrorFormat(string format, params object[] args);
    }
}
