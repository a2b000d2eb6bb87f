/*
 * Runs a SocketFactory server over DbOperation on a free loopback port, connects a client and
 * sends text commands one by one, waiting for the PropertyChanged name each one raises. The names
 * are collected in a BlockingCollection so each can be awaited with a timeout.
 */
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using qlyPublicLibary;
using SocketLibrary;
using Xunit;

namespace tests
{
    public class SocketTests
    {
        //The workstations' notifications, then another PC telling this server to stop.
        [Fact]
        public void ServerTakesEachMessageAndStopsOnClose()
        {
            DbOperation db = Db.Fresh();
            Db.Row(db, 1, "1", "入住", "", "<a/>", 0);
            BlockingCollection<string> raised = new BlockingCollection<string>();
            db.PropertyChanged += (sender, e) => raised.Add(e.PropertyName);
            SocketFactory factory = new SocketFactory(db);
            // Binding to port 0 lets the system pick a free port, which is released at once for
            // the server.
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            factory.StartServer(port);
            Assert.ThrowsAny<SocketException>(() => new SocketFactory(db).StartServer(port));
            // Reset so the check below proves that upload set it.
            db._getSocketTime = DateTime.MinValue;

            Connection connection = factory.StartClient(IPAddress.Loopback, port);
            // Keeps ReadLine after close from hanging.
            connection.Client.ReceiveTimeout = 5000;
            SocketFactory.SendMessage("upload", connection);
            Assert.Equal("DataTableSend", Next(raised));
            Assert.Equal(1, db.DataTableSend.Rows.Count);
            Assert.True(db._getSocketTime > DateTime.Now.AddMinutes(-1));
            SocketFactory.SendMessage("init:2", connection);
            Assert.Equal("IsInitType", Next(raised));
            Assert.Equal("2", db.IsInitType);
            SocketFactory.SendMessage("hotelcode", connection);
            Assert.Equal("IsHaveHotelCode", Next(raised));
            Assert.True(db.IsHaveHotelCode);

            SocketFactory.SendMessage("close", connection);
            // Null means the server closed the connection, and the next connect fails because it
            // stopped listening.
            Assert.Null(connection.Reader.ReadLine());
            Assert.ThrowsAny<SocketException>(() => factory.StartClient(IPAddress.Loopback, port));
        }

        private static string Next(BlockingCollection<string> raised)
        {
            string name;
            Assert.True(raised.TryTake(out name, 5000));
            return name;
        }
    }
}
