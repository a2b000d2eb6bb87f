/*
 * Serves line-based notifications over TCP and can also open outgoing connections. StartServer
 * listens on every local address and gives each accepted client its own background thread. That
 * thread trims and logs each line, stamps DbOperation._getSocketTime, then dispatches on the text:
 * close, hotelcode, init: with a value, or anything else, which reloads DbOperation.DataTableSend.
 * The accept thread, the reader threads and Stop all share _connections, so every access takes its
 * lock.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using log4net;
using qlyPublicLibary;

namespace SocketLibrary
{
    /// <summary>
    /// 酒店工作站通知的socket服务：upload、hotelcode、init:N、close
    /// </summary>
    public class SocketFactory
    {
        private readonly ILog _log = LogManager.GetLogger("AllLog");
        private readonly DbOperation _dbOperation;
        private readonly List<Connection> _connections = new List<Connection>();
        private TcpListener _listener;

        public SocketFactory(DbOperation dbOperation)
        {
            _dbOperation = dbOperation;
        }

        //在所有地址上监听，端口无法绑定时抛出异常
        public void StartServer(int port)
        {
            TcpListener listener = new TcpListener(IPAddress.Any, port);
            listener.Start();
            _listener = listener;
            // Background, so the blocking accept loop does not keep the process alive.
            new Thread(() => Accept(listener)) { IsBackground = true }.Start();
        }

        public Connection StartClient(IPAddress ip, int port)
        {
            TcpClient client = new TcpClient(ip.AddressFamily);
            client.Connect(ip, port);
            return new Connection(client);
        }

        public static void SendMessage(string text, Connection connection)
        {
            connection.Writer.WriteLine(text);
        }

        private void Accept(TcpListener listener)
        {
            try
            {
                while (true)
                {
                    // Blocks until a client connects; the connection joins the list before its
                    // reader starts, so a later Stop also closes it.
                    Connection connection = new Connection(listener.AcceptTcpClient());
                    lock (_connections)
                    {
                        _connections.Add(connection);
                    }
                    new Thread(() => Read(connection)) { IsBackground = true }.Start();
                }
            }
            catch (Exception ex)
            {
                //监听已停止
                _log.Info(ex.Message);
            }
        }

        private void Read(Connection connection)
        {
            try
            {
                string message;
                // A null line means the peer closed its side and ends the loop normally.
                while ((message = connection.Reader.ReadLine()) != null)
                {
                    message = message.Trim();
                    _log.Info("socket:" + message);
                    _dbOperation._getSocketTime = DateTime.Now;
                    if (message == "close")
                    {
                        Stop();
                    }
                    else if (message == "hotelcode")
                    {
                        _dbOperation.IsHaveHotelCode = true;
                    }
                    else if (message.StartsWith("init:"))
                    {
                        // Everything after the five-character prefix: "init:2" stores "2", and a
                        // bare "init:" stores an empty string.
                        _dbOperation.IsInitType = message.Substring(5);
                    }
                    else
                    {
                        // Includes an empty line, since a trimmed blank line matches none of the
                        // cases above.
                        _dbOperation.SocketSend();
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Info(ex.Message);
            }
            finally
            {
                // Runs after a normal end or an error, so each reader closes and removes its own
                // connection.
                connection.Client.Close();
                lock (_connections)
                {
                    _connections.Remove(connection);
                }
            }
        }

        //另一台电脑已设为服务器：停止监听，关闭所有连接
        private void Stop()
        {
            // Relies on StartServer having set _listener.
            _listener.Stop();
            lock (_connections)
            {
                // Readers woken by these closes wait on the lock in their finally blocks, so the
                // list is not changed while this loop enumerates it.
                foreach (Connection connection in _connections)
                {
                    connection.Client.Close();
                }
            }
        }
    }
}
