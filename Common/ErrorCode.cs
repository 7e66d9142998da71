/*
 * Pairs a short code with the message shown to the user; the static fields are shared predefined
 * codes, and further instances can be built from server data.
 */
namespace Common
{
    /// <summary>
    /// エラーコードとその説明
    /// </summary>
    public class ErrorCode
    {
        /// <summary>
        /// 接続エラーのコードの接頭辞
        /// </summary>
        public const string ERROR_CODE_CONNECTION = "CON";

        /// <summary>
        /// Built from the shared prefix constant, giving the code "CON0001".
        /// </summary>
        public static readonly ErrorCode CON_ConnectionFailure = new ErrorCode(ERROR_CODE_CONNECTION + "0001", "サーバーに接続できませんでした。接続先の設定とネットワークを確認してください。");

        public static readonly ErrorCode USR_AuthenticationFailure = new ErrorCode("USR0001", "認証に失敗しました。再度ログインしてください。");

        public static readonly ErrorCode SRV_ServerError = new ErrorCode("SRV0000", "サーバーでエラーが発生しました。");

        public static readonly ErrorCode APP_UNKNOWN = new ErrorCode("APP0001", "予期しないエラーが発生しました。");

        public static readonly ErrorCode APP_FileNotRead = new ErrorCode("APP0002", "ファイルを読み込めませんでした。");

        /// <summary>
        /// コード
        /// </summary>
        public string Code { get; private set; }

        /// <summary>
        /// 利用者に示すメッセージ
        /// </summary>
        public string Message { get; private set; }

        /// <summary>
        /// Both values are fixed here; the private setters keep an instance unchanged afterwards,
        /// so the shared static instances can be reused anywhere.
        /// </summary>
        public ErrorCode(string code, string message)
        {
            Code = code;
            Message = message;
        }
    }
}
