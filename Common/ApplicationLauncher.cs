using System.Diagnostics;

namespace Common
{
    /// <summary>
    /// 外部プログラムのコンソール出力を 1 行受け取るイベントハンドラ
    /// </summary>
    /// <param name="sender">出力元のプロセス（<see cref="System.Diagnostics.Process"/>）</param>
    /// <param name="line">出力された 1 行</param>
    /// <param name="isError">標準エラー出力の行なら true</param>
    public delegate void ConsoleMessageReceivedEventHandler(object sender, string line, bool isError);

    /// <summary>
    /// 外部プログラムを起動するクラス
    /// </summary>
    /// <remarks>
    /// 使用例
    /// var la = new ApplicationLauncher("certutil", "-addstore root a.cer");
    /// la.IsConsoleRead = true;
    /// la.ConsoleMessageReceived += handler;
    /// la.exec();
    /// </remarks>
    public class ApplicationLauncher
    {
        /// <summary>
        /// 起動するプログラム
        /// </summary>
        private readonly string program;

        /// <summary>
        /// プログラムに渡す引数
        /// </summary>
        private readonly string arguments;

        /// <summary>
        /// 標準出力・標準エラー出力を読み取り、ConsoleMessageReceived に通知するかどうか
        /// </summary>
        /// <remarks>
        /// true の場合はシェルを使わずに起動する（UseShellExecute と同時に true にはできない）。
        /// </remarks>
        public bool IsConsoleRead { get; set; }

        /// <summary>
        /// シェルを使って起動するかどうか
        /// </summary>
        public bool UseShellExecute { get; set; }

        /// <summary>
        /// コンソール出力を 1 行受け取るごとに発生するイベント（IsConsoleRead が true の場合のみ）
        /// </summary>
        /// <remarks>
        /// 標準出力と標準エラー出力は別のスレッドから通知される。
        /// </remarks>
        public event ConsoleMessageReceivedEventHandler ConsoleMessageReceived;

        /// <summary>
        /// インスタンスの作成
        /// </summary>
        /// <param name="program">起動するプログラム</param>
        /// <param name="arguments">プログラムに渡す引数</param>
        public ApplicationLauncher(string program, string arguments)
        {
            this.program = program;
            this.arguments = arguments;
        }

        /// <summary>
        /// プログラムを起動し、終了を待つ
        /// </summary>
        /// <returns>終了コード</returns>
        /// <exception cref="System.ComponentModel.Win32Exception">プログラムを起動できない場合</exception>
        /// <exception cref="System.InvalidOperationException">IsConsoleRead と UseShellExecute が共に true の場合</exception>
        public int exec()
        {
            using (Process proc = launch())
            {
                // 引数なしの WaitForExit は非同期読み取りの終了まで待つので、全行の通知後に戻る
                proc.WaitForExit();
                return proc.ExitCode;
            }
        }

        /// <summary>
        /// プログラムを起動し、終了を待たずに戻る
        /// </summary>
        /// <exception cref="System.ComponentModel.Win32Exception">プログラムを起動できない場合</exception>
        /// <exception cref="System.InvalidOperationException">IsConsoleRead と UseShellExecute が共に true の場合</exception>
        public void start()
        {
            Process proc = launch();
            if (!this.IsConsoleRead)
            {
                // 出力を読まない場合は Process オブジェクトを保持する必要がない（プロセスは動き続ける）
                proc.Dispose();
            }
        }

        /// <summary>
        /// プロセスを起動し、必要ならコンソール出力の読み取りを始める
        /// </summary>
        /// <returns>起動したプロセス</returns>
        private Process launch()
        {
            ProcessStartInfo info = new ProcessStartInfo(this.program, this.arguments ?? "");
            info.UseShellExecute = this.UseShellExecute;
            if (this.IsConsoleRead)
            {
                info.RedirectStandardOutput = true;
                info.RedirectStandardError = true;
                info.CreateNoWindow = true;
            }

            Process proc = new Process();
            proc.StartInfo = info;
            if (this.IsConsoleRead)
            {
                // e.Data が null になるのはストリームの終端
                proc.OutputDataReceived += (sender, e) =>
                {
                    if (e.Data != null)
                    {
                        onConsoleMessage(sender, e.Data, false);
                    }
                };
                proc.ErrorDataReceived += (sender, e) =>
                {
                    if (e.Data != null)
                    {
                        onConsoleMessage(sender, e.Data, true);
                    }
                };
            }

            try
            {
                proc.Start();
            }
            catch
            {
                proc.Dispose();
                throw;
            }

            if (this.IsConsoleRead)
            {
                proc.BeginOutputReadLine();
                proc.BeginErrorReadLine();
            }
            return proc;
        }

        /// <summary>
        /// コンソール出力の 1 行を通知する
        /// </summary>
        private void onConsoleMessage(object sender, string line, bool isError)
        {
            ConsoleMessageReceivedEventHandler handler = this.ConsoleMessageReceived;
            if (handler != null)
            {
                handler(sender, line, isError);
            }
        }
    }
}
