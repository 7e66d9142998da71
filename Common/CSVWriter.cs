/*
 * Appends records to a UTF-8 file in the format CSVReader parses: every field is quoted, embedded
 * quotes are doubled, null becomes an empty field, and each record ends with CRLF.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Common
{
    /// <summary>
    /// CSV ファイルに行を追記する（CSVReader で読める形式）
    /// </summary>
    public class CSVWriter : IDisposable
    {
        private readonly StreamWriter writer;

        public CSVWriter(string path)
        {
            writer = new StreamWriter(path, true, Encoding.UTF8);
        }

        /// <summary>
        /// 1 行を書く。値はすべて "" で囲む
        /// </summary>
        public void write(IEnumerable<string> values)
        {
            // Because every field is quoted, commas and line breaks inside values survive being
            // read back.
            writer.Write(string.Join(",", values.Select(value => "\"" + (value ?? "").Replace("\"", "\"\"") + "\"")));
            writer.Write("\r\n");
        }

        public void Dispose()
        {
            writer.Dispose();
        }
    }
}
