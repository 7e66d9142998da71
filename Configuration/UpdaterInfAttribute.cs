using System;

namespace Configuration
{
    /// <summary>
    /// アップデータメソッドの特殊属性
    /// </summary>
    /// <remarks>
    /// このアトリビュートを持ったメソッドは Updater の動作に必須なメソッドです。
    /// </remarks>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = false)]
    public class UpdaterInfAttribute : System.Attribute
    {
        /// <summary>
        /// バージョン情報
        /// </summary>
        private int[] _ver;

        /// <summary>
        /// リブートフラグ
        /// </summary>
        public bool IsReboot { get; set; }
        /// <summary>
        /// アップデート開始時にDBサーバーを起動しておくかどうか
        /// </summary>
        public bool IsDBServerWorking { get; set; }


        /// <summary>
        /// インスタンスの作成
        /// </summary>
        /// <param name="mager">メジャーバージョン</param>
        /// <param name="minor">マイナーバージョン</param>
        /// <param name="build">ビルド番号</param>
        public UpdaterInfAttribute(int mager, int minor, int build)
        {
            this._ver = new int[3] { mager, minor, build };
            this.IsReboot = false;
            this.IsDBServerWorking = true;

        }

        public Int32[] getVersion()
        {
            return this._ver;
        }

    }
}
