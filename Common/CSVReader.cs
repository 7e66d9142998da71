/*
 * Splits a UTF-8 text file into records of string fields, one record per read call, so callers
 * loop while CanRead is true and call read each time. Both members share one StreamReader, whose
 * position carries over between calls, and Dispose closes it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Common
{
    /// <summary>
    /// CSV ファイルを 1 行ずつ読む（"" で囲んだ値の中のカンマ・改行・"" に対応）
    /// </summary>
    public class CSVReader : IDisposable
    {
        private readonly StreamReader reader;

        public CSVReader(string path)
        {
            reader = new StreamReader(path, Encoding.UTF8);
        }

        /// <summary>
        /// 読む行が残っているか
        /// </summary>
        public bool CanRead
        {
            // Peek returns -1 at end of stream, so this turns false once every character,
            // including a final line break, has been consumed.
            get { return reader.Peek() >= 0; }
        }

        /// <summary>
        /// 1 行を読み、値の一覧を返す
        /// </summary>
        public List<string> read()
        {
            var values = new List<string>();
            var value = new StringBuilder();
            // True while inside a quoted section; commas and line breaks seen then are kept as
            // data, so one record may span several physical lines.
            bool quoted = false;
            int c;
            while ((c = reader.Read()) >= 0)
            {
                if (quoted)
                {
                    if (c != '"')
                    {
                        value.Append((char)c);
                    }
                    else if (reader.Peek() == '"')
                    {
                        // A doubled quote inside quotes yields one literal quote: for "b,""c"""
                        // the field becomes b,"c".
                        value.Append((char)reader.Read());
                    }
                    else
                    {
                        quoted = false;
                    }
                }
                else if (c == '"')
                {
                    quoted = true;
                }
                else if (c == ',')
                {
                    values.Add(value.ToString());
                    value.Clear();
                }
                else if (c == '\n')
                {
                    break;
                }
                else if (c != '\r')
                {
                    // Carriage returns outside quotes are dropped, so CRLF and LF line endings
                    // give the same fields.
                    value.Append((char)c);
                }
            }
            // The last field is added even when empty, so a blank line gives one empty string and
            // a, gives "a" followed by an empty string.
            values.Add(value.ToString());
            return values;
        }

        public void Dispose()
        {
            reader.Dispose();
        }
    }
}
