using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace DalviLioArchivio.Tests.Support
{
    /// <summary>
    /// A real FTP server (Debian's pyftpdlib) on 127.0.0.1 and a free port, with a temporary root
    /// and one user. Received lists the stored files in the order they arrived. While held, the
    /// server stops at the next file to store until it is released.
    /// </summary>
    public sealed class FtpServer : IDisposable
    {
        public const string UserName = "archivio";
        public const string Password = "secret";

        private const string Script = @"
import os, sys, time
from pyftpdlib.authorizers import DummyAuthorizer
from pyftpdlib.handlers import FTPHandler
from pyftpdlib.servers import FTPServer
class Handler(FTPHandler):
    def on_file_received(self, file):
        print('received ' + file, flush=True)
    def ftp_STOR(self, file, mode='w'):
        if os.path.exists(sys.argv[4]):
            print('holding', flush=True)
            while os.path.exists(sys.argv[4]):
                time.sleep(0.05)
        return FTPHandler.ftp_STOR(self, file, mode)
authorizer = DummyAuthorizer()
authorizer.add_user(sys.argv[1], sys.argv[2], sys.argv[3], perm='elradfmw')
Handler.authorizer = authorizer
server = FTPServer(('127.0.0.1', 0), Handler)
print(server.address[1], flush=True)
server.serve_forever()
";

        private readonly Process _process;
        private readonly List<string> _received = new List<string>();
        private readonly ManualResetEventSlim _holding = new ManualResetEventSlim();

        public FtpServer()
        {
            Root = Path.Combine(Path.GetTempPath(), "ftp-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Root);
            // Debian's python3: another one first on PATH may lack pyftpdlib. The script comes on stdin.
            var startInfo = new ProcessStartInfo("/usr/bin/python3")
            {
                Arguments = String.Format("- {0} {1} \"{2}\" \"{2}.hold\"", UserName, Password, Root),
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            _process = Process.Start(startInfo);
            var started = new ManualResetEventSlim();
            _process.OutputDataReceived += (s, e) =>
            {
                // The first line is the port; then one line for each file received.
                if (e.Data == null)
                {
                    return;
                }
                if (!started.IsSet)
                {
                    Port = Int32.Parse(e.Data);
                    started.Set();
                }
                else if (e.Data.StartsWith("received "))
                {
                    lock (_received) { _received.Add(Path.GetFileName(e.Data.Substring(9))); }
                }
                else if (e.Data == "holding")
                {
                    _holding.Set();
                }
            };
            _process.BeginOutputReadLine();
            _process.BeginErrorReadLine();
            _process.StandardInput.Write(Script);
            _process.StandardInput.Close();
            if (!started.Wait(10000))
            {
                Dispose();
                throw new InvalidOperationException("The FTP server did not start.");
            }
        }

        public string Root { get; private set; }

        public int Port { get; private set; }

        /// <summary>
        /// The names of the received files that start with the prefix, once there are at least
        /// count of them (or after 10 s): the server reports a file just after confirming it.
        /// </summary>
        public List<string> Received(string prefix, int count)
        {
            List<string> files = null;
            SpinWait.SpinUntil(() =>
            {
                lock (_received) { files = _received.FindAll(f => f.StartsWith(prefix)); }
                return files.Count >= count;
            }, 10000);
            return files;
        }

        public void Hold()
        {
            _holding.Reset();
            File.WriteAllText(Root + ".hold", "");
        }

        /// <summary>
        /// True once the held server has stopped at a file to store (within 10 s).
        /// </summary>
        public bool WaitUntilHolding()
        {
            return _holding.Wait(10000);
        }

        public void Release()
        {
            File.Delete(Root + ".hold");
        }

        public void Dispose()
        {
            _process.Kill();
            _process.WaitForExit();
            Directory.Delete(Root, true);
        }
    }
}
