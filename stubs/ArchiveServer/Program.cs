// Part of the stand-in of the archive server (for tests and trying the explorer client on this machine).
using System;
using System.Collections.Generic;
using System.Threading;

namespace ArchiveServer
{
    /// <summary>
    /// 起動: ArchiveServer.exe --port N --archive DIR --account user=password [--account ...]
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 0;
            string archive = null;
            var accounts = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            for (int i = 0; i < args.Length; i++)
            {
                string value = i + 1 < args.Length ? args[i + 1] : null;
                switch (args[i])
                {
                    case "--port":
                        if (value == null || !int.TryParse(value, out port))
                        {
                            return Usage("bad --port");
                        }
                        i++;
                        break;
                    case "--archive":
                        if (value == null)
                        {
                            return Usage("missing --archive value");
                        }
                        archive = value;
                        i++;
                        break;
                    case "--account":
                        // 最初の '=' で分ける (passwords may contain '=')
                        int eq = value == null ? -1 : value.IndexOf('=');
                        if (eq <= 0)
                        {
                            return Usage("bad --account (user=password)");
                        }
                        accounts[value.Substring(0, eq)] = value.Substring(eq + 1);
                        i++;
                        break;
                    default:
                        return Usage("unknown argument " + args[i]);
                }
            }
            if (port <= 0 || archive == null)
            {
                return Usage("--port and --archive are required");
            }

            var stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                stop.Set();
            };
            using (Server.Start(port, archive, accounts))
            {
                Console.WriteLine("listening: " + Server.LoginAddress(port) + " " + Server.TimeMachineAddress(port));
                if (!Console.IsInputRedirected)
                {
                    // 端末なら Ctrl+D で終わる。Mono's terminal driver (started by CancelKeyPress)
                    // turns off line mode, so Ctrl+D comes as a key, not as end of input.
                    Console.Error.WriteLine("Ctrl+C or Ctrl+D to stop");
                    var reader = new Thread(() =>
                    {
                        try
                        {
                            while (Console.ReadKey(true).KeyChar != '\x04')
                            {
                            }
                        }
                        catch
                        {
                        }
                        stop.Set();
                    });
                    reader.IsBackground = true;
                    reader.Start();
                }
                stop.WaitOne();
            }
            return 0;
        }

        private static int Usage(string message)
        {
            Console.Error.WriteLine(message);
            Console.Error.WriteLine("usage: ArchiveServer.exe --port N --archive DIR --account user=password [--account ...]");
            return 2;
        }
    }
}
