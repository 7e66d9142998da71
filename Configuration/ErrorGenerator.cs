using System;
using System.Collections.Generic;
using Common;

namespace Configuration
{
    /// <summary>
    /// コマンドラインからの RiseError 通知をもらって エラーを発生させる
    /// </summary>
    public class ErrorGenerator
    {
        /// <summary>
        /// ログマネージャ
        /// </summary>
        private static ILogger logger = LogManager.GetLogger();

        /// <summary>
        /// スレットごとに静的なインスタンス
        /// </summary>
        [ThreadStatic]
        private static ErrorGenerator Generator = null;
        /// <summary>
        /// エラーリスト
        /// </summary>
        private List<string> ErrorList { get; set; }
        /// <summary>
        /// Consutrctor
        /// </summary>
        private ErrorGenerator()
        {
            this.ErrorList = new List<string>();
        }
        /// <summary>
        /// 現在動作中の機能
        /// </summary>
        public EnumFeature CurrentFeatureType { get; set; }

        /// <summary>
        /// インスタンスを取得する。
        /// </summary>
        /// <returns>インスタンス</returns>
        public static ErrorGenerator GetInstance()
        {
            if (Generator == null)
            {
                Generator = new ErrorGenerator();
            }
            return Generator;
        }

        /// <summary>
        /// エラーのリストを登録する
        /// </summary>
        /// <remarks>
        /// エラーリストはスペース区切りで機能を一意に判別できる文字列が記されたものです。
        /// 
        /// 例. アンインストールのAgentサービスストップタイムアウト
        /// 　　 D_StopServiceTimeOut
        /// </remarks>
        /// <param name="errNames">エラーリスト</param>
        public void setErrorMode(string errNames)
        {
            if (errNames == null)
            {
                return;
            }
            logger.InfoFormat("{0}で強制的にエラーが発生します。", errNames);
            foreach (string err in errNames.Split(' '))
            {
                string trimmed = err.Trim();
                if (!trimmed.Equals(""))
                {
                    this.ErrorList.Add(trimmed);
                }
            }
        }

        /// <summary>
        /// 設定されているエラーモードをカンマ区切りの文字列で取得する。
        /// </summary>
        /// <returns>カンマ区切りエラーモード文字列</returns>
        public string getErrorMode()
        {
            string[] errorArray = this.ErrorList.ToArray();
            return string.Join(",", errorArray);
        }


        /// <summary>
        /// 現在の機能で指定のエラーが登録されているかを判定する。
        /// </summary>
        /// <param name="err">エラーの種類を表す列挙型</param>
        /// <returns>登録されていれば true</returns>
        public bool isErrExist(Enum err)
        {
            string errCode = this.CurrentFeatureType.ToString() + "_" + err.ToString();
            return ErrorList.Count >= 1 && ErrorList.Contains(errCode);
        }

        /// <summary>
        /// エラーを生成する。
        /// </summary>
        /// <param name="err">エラーの種類を表す列挙型＋機能を表す列挙型</param>
        public void riseError(Enum err)
        {
            if (isErrExist(err))
            {
                throw new Exception("テストエラー");
            }
        }
    }
}
