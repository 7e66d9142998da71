using System;
using System.Globalization;

namespace Common
{
    /// <summary>
    /// ファイルサイズを表示用の文字列に変換する
    /// </summary>
    public static class FileSizeConverter
    {
        /// <summary>
        /// 単位（1024 倍ごと）
        /// </summary>
        private static readonly string[] UNITS = { "B", "KB", "MB", "GB", "TB", "PB", "EB" };

        /// <summary>
        /// バイト数を単位付きの文字列に変換する
        /// </summary>
        /// <remarks>
        /// 1024 未満はバイト数のまま、それ以上は 1024 で割った値を小数 1 桁で表す。
        /// 例. 0 ⇒ "0 B"、1023 ⇒ "1023 B"、1024 ⇒ "1.0 KB"、1572864 ⇒ "1.5 MB"
        /// </remarks>
        /// <param name="size">バイト数</param>
        /// <returns>単位付きの文字列</returns>
        public static string formatFileSize(long size)
        {
            if (size < 1024)
            {
                return size.ToString(CultureInfo.InvariantCulture) + " " + UNITS[0];
            }
            double value = size;
            int unit = 0;
            // 表示桁に丸めて 1024 以上になる場合も次の単位にする（"1024.0 KB" ではなく "1.0 MB"）
            while (Math.Round(value, 1, MidpointRounding.AwayFromZero) >= 1024 && unit < UNITS.Length - 1)
            {
                value /= 1024;
                unit++;
            }
            return value.ToString("0.0", CultureInfo.InvariantCulture) + " " + UNITS[unit];
        }
    }
}
