/*
 * Holds command-line items in the order given, built from split words and enumerated as
 * ConsoleParam objects.
 */
using System.Collections;
using System.Collections.Generic;

namespace Common
{
    /// <summary>
    /// コマンドラインの項目の一覧
    /// </summary>
    public class ConsoleParamList : IEnumerable<ConsoleParam>
    {
        /// <summary>
        /// 項目の一覧
        /// </summary>
        private readonly List<ConsoleParam> paramList = new List<ConsoleParam>();

        /// <summary>
        /// コマンドラインの語をまとめて項目として追加する
        /// </summary>
        /// <remarks>
        /// string.Split() で分けた語を渡す。連続した空白から生じる空の語は読み飛ばす。
        /// </remarks>
        /// <param name="words">コマンドラインの語の配列</param>
        public void AddAll(string[] words)
        {
            foreach (string word in words)
            {
                // Null and empty words are skipped: splitting "a=1  b" on spaces gives a=1, an
                // empty word and b, which become two items.
                if (string.IsNullOrEmpty(word))
                {
                    continue;
                }
                // Items accumulate across calls and duplicate keys are all kept, so callers see
                // each occurrence in order.
                this.paramList.Add(new ConsoleParam(word));
            }
        }

        /// <summary>
        /// 項目を先頭から順に列挙する
        /// </summary>
        /// <returns>列挙子</returns>
        public IEnumerator<ConsoleParam> GetEnumerator()
        {
            return this.paramList.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }
}
