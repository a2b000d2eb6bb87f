/*
 * Wraps one TCP client with a reader and a writer over the same network stream, so messages travel
 * as UTF-8 text lines.
 */
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace SocketLibrary
{
    /// <summary>
    /// 一条socket连接，每条消息为一行UTF-8文本
    /// </summary>
    public class Connection
    {
        public readonly TcpClient Client;
        public readonly StreamReader Reader;
        public readonly StreamWriter Writer;

        public Connection(TcpClient client)
        {
            Client = client;
            Reader = new StreamReader(client.GetStream(), new UTF8Encoding(false));
            // AutoFlush sends each WriteLine at once; false omits a byte-order mark.
            Writer = new StreamWriter(client.GetStream(), new UTF8Encoding(false)) { AutoFlush = true };
        }
    }
}
