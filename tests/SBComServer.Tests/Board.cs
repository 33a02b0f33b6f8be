using System;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace SBComServer.Tests
{
    /// <summary>
    /// A plain TCP client on 127.0.0.1:4836 that plays a situation board.
    /// </summary>
    internal sealed class Board : IDisposable
    {
        private const string EndOfMessage = "<|EOM|>";
        private readonly TcpClient _client = new TcpClient();
        private readonly NetworkStream _stream;
        private string _pending = "";

        public Board()
        {
            _client.Connect("127.0.0.1", 4836);
            _stream = _client.GetStream();
            _stream.ReadTimeout = 10000;
        }

        public void Send(string message)
        {
            byte[] buffer = Encoding.UTF8.GetBytes(message + EndOfMessage);
            _stream.Write(buffer, 0, buffer.Length);
        }

        /// <summary>
        /// Reads messages until one starts with prefix and returns it; the messages before it are
        /// passed over. Throws when none comes within the read timeout.
        /// </summary>
        public string Expect(string prefix)
        {
            while (true) {
                int end;
                while ((end = _pending.IndexOf(EndOfMessage, StringComparison.Ordinal)) >= 0) {
                    string message = _pending.Substring(0, end);
                    _pending = _pending.Substring(end + EndOfMessage.Length);
                    if (message.StartsWith(prefix, StringComparison.Ordinal)) {
                        return message;
                    }
                }

                byte[] buffer = new byte[65536];
                int read = _stream.Read(buffer, 0, buffer.Length);
                if (read == 0) {
                    throw new IOException("The server closed the connection before " + prefix);
                }
                _pending += Encoding.UTF8.GetString(buffer, 0, read);
            }
        }

        public void Dispose()
        {
            _client.Close();
        }
    }
}
