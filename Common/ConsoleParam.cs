namespace Common
{
    /// <summary>
    /// コマンドラインの 1 項目
    /// </summary>
    /// <remarks>
    /// "キー=値" 形式の項目は最初の '=' で分け、Key に前半、Value に残りを持つ。
    /// '=' を含まない項目は Key が null、Value が項目そのものになる。
    /// </remarks>
    public class ConsoleParam
    {
        /// <summary>
        /// キー。"キー=値" 形式でない項目は null
        /// </summary>
        public string Key { get; private set; }

        /// <summary>
        /// 値。"キー=値" 形式でない項目は項目そのもの
        /// </summary>
        public string Value { get; private set; }

        /// <summary>
        /// コマンドラインの 1 語から項目を作成する
        /// </summary>
        /// <param name="word">コマンドラインの 1 語</param>
        public ConsoleParam(string word)
        {
            int index = word.IndexOf('=');
            if (index < 0)
            {
                this.Key = null;
                this.Value = word;
            }
            else
            {
                this.Key = word.Substring(0, index);
                this.Value = word.Substring(index + 1);
            }
        }
    }
}
