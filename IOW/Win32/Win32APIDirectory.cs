/*
 * Static directory helpers that call Win32 through Win32API, converting each path to long-path
 * form first and reporting results as booleans instead of exceptions.
 */
namespace IOW.Win32
{
    /// <summary>
    /// ディレクトリを扱うクラス
    /// </summary>
    public class Win32APIDirectory
    {
        /// <summary>
        /// インスタンスを生成します
        /// </summary>
        private Win32APIDirectory()
        {
        }

        #region public static methods
        /// <summary>
        /// ディレクトリを生成
        /// </summary>
        /// <param name="path">生成するディレクトリパス</param>
        /// <returns>生成成功ならtrue, 失敗ならfalse</returns>
        public static bool Create(string path)
        {
            // Null security attributes give the default security. Only the last path component is
            // created, and false means the call failed.
            return Win32API.CreateDirectory(Win32API.GetLongPath(path), null);
        }

        /// <summary>
        /// 指定したパスにディレクトリが存在するかどうか
        /// </summary>
        /// <param name="path">調べるパス</param>
        /// <returns>存在するならtrue, 存在しないならfalse</returns>
        public static bool Exists(string path)
        {
            Win32API.WIN32_FILE_ATTRIBUTE_DATA data;

            // Info level 0 asks for the standard attribute data. If the call fails, for example
            // for a missing path, the method returns false.
            bool ret = Win32API.GetFileAttributesExW(
                Win32API.GetLongPath(path), 0, out data);

            if (ret == false)
            {
                return false;
            }

            return Win32API.IsExistDirectory(data.fileAttributes);
        }
        #endregion
    }
}
