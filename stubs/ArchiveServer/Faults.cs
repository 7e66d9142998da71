// Part of the stand-in of the archive server (for tests and trying the explorer client on this machine).
using System.ServiceModel;

namespace ArchiveServer
{
    /// <summary>
    /// クライアントへ返すエラーコードと例外
    /// </summary>
    public static class Faults
    {
        /// <summary>認証エラー (wrong name/password, unknown or expired session)</summary>
        public const string AuthError = "USR0001";

        /// <summary>ファイルが見つからない</summary>
        public const string FileNotFound = "SRV0001";

        /// <summary>不正な引数 (unknown share point, bad path)</summary>
        public const string BadArgument = "SRV0002";

        public static FaultException<ErrorInfo> Create(string code, string message)
        {
            return new FaultException<ErrorInfo>(new ErrorInfo { Code = code, Message = message }, new FaultReason(message));
        }

        public static FaultException<ErrorInfo> LoginFailed()
        {
            return Create(AuthError, "ユーザー名またはパスワードが正しくありません。");
        }

        public static FaultException<ErrorInfo> InvalidSession()
        {
            return Create(AuthError, "セッションが無効か、有効期限が切れています。");
        }

        public static FaultException<ErrorInfo> NotFound()
        {
            return Create(FileNotFound, "ファイルが見つかりません。");
        }

        public static FaultException<ErrorInfo> Bad(string message)
        {
            return Create(BadArgument, message);
        }
    }
}
