/*
 * Each test drives DbOperation against the shared PostgreSQL database. It connects, lets
 * UpdateDateBase create the tables, seeds rows by raw SQL through the Db helpers, then checks what
 * the query methods return and which PropertyChanged names are raised. Rows of t_xml_updown fall
 * into lists by their flag: 0 pending, 1 sent, 2 failed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using qlyPublicLibary;
using Xunit;

namespace tests
{
    public class DbOperationTests
    {
        //Start-up as MainWindow() runs it on the server PC.
        [Fact]
        public void StartUpKeepsExistingTablesReadsTheHotelAndMakesThisPcTheServer()
        {
            DbOperation db = new DbOperation();
            List<string> changed = new List<string>();
            // Subscribed before connecting, so the list shows that a successful connect raises
            // ConnectDbStatas and nothing else.
            db.PropertyChanged += (sender, e) => changed.Add(e.PropertyName);
            Assert.True(db.ConncetDateBase());
            Assert.True(db.ConnectDbStatas);
            Assert.Equal(new[] { "ConnectDbStatas" }, changed);
            Db.Exec(db, "drop table if exists hotels; drop table if exists t_xml_updown; drop table if exists t_xml_down");
            db.UpdateDateBase();
            Db.Exec(db, "insert into hotels (hotelcode, hotelname, phone, qlyip, qlyport, qlyname) values ('H1', '酒店', '123', '127.0.0.2', '9000', 'OTHER')");
            Db.Row(db, 1, "1", "入住", "r1", "<a/>", 0);
            // Run a second time with a hotel row and a pending row already present; the asserts
            // below expect both to survive it.
            db.UpdateDateBase();
            db.GetHotels();
            Assert.Equal(new[] { "H1", "127.0.0.2", "9000", "OTHER" }, new[] { db._qlyHotelCode, db._qlyIpSer, db._qlyPortSer, db._qlyLocalNameSer });

            // Rewrites the stored hotel row with this PC's _localIp, port 18885 and _localName,
            // and GetHotels has to run again for the fields to show it.
            db.UpdateSerAndPortForQLY();
            db.GetHotels();
            Assert.Equal(new[] { db._localIp, "18885", db._localName }, new[] { db._qlyIpSer, db._qlyPortSer, db._qlyLocalNameSer });
            DataTable pending = db.GetAllXml();
            Assert.Equal(1, pending.Rows.Count);
            Assert.Equal("入住", pending.Rows[0][0]);
            Assert.Equal("r1", pending.Rows[0][1]);
        }

        //The probe fails once the server drops the connection; the watchdog reconnects.
        [Fact]
        public void WatchdogReconnectsAfterTheConnectionDrops()
        {
            new DbOperation().CloseDateBase();
            DbOperation db = Db.Fresh();
            // pg_terminate_backend on the session's own pid makes the server end this very
            // connection, so this query throws and the next one fails too.
            Assert.ThrowsAny<Exception>(() => Db.Scalar(db, "select pg_terminate_backend(pg_backend_pid())"));
            Assert.ThrowsAny<Exception>(() => Db.Scalar(db, "select count(1) from hotels"));
            List<string> changed = new List<string>();
            // Each entry records the property value at the moment of the event, so the order False
            // then True is checked.
            db.PropertyChanged += (sender, e) => changed.Add(e.PropertyName + "=" + db.ConnectDbStatas);
            db.ConnectDbStatas = false;
            // CloseDateBase raises nothing itself: the expected list holds only the explicit False
            // and the True from reconnecting.
            db.CloseDateBase();
            Assert.True(db.ConncetDateBase());
            Assert.Equal(new[] { "ConnectDbStatas=False", "ConnectDbStatas=True" }, changed);
            Assert.Equal(0, Convert.ToInt32(Db.Scalar(db, "select count(1) from hotels")));

            //the upload it starts by itself raises an empty table when nothing waits
            db.SocketSend();
            // SocketSend raises DataTableSend even when no row has flag 0, handing over an empty
            // table.
            Assert.Equal("DataTableSend", changed.Last().Split('=')[0]);
            Assert.Equal(0, db.DataTableSend.Rows.Count);
        }

        //The three lists: pending, failed and sent.
        [Fact]
        public void ListsHoldTheRowsOfTheirFlag()
        {
            DbOperation db = Db.Fresh();
            Db.Row(db, 1, "1", "待发", "", "<a/>", 0);
            Db.Row(db, 2, "1", "已发", "", "<a/>", 1);
            Db.Row(db, 3, "1", "失败", "", "<a/>", 2);
            // A flag of 3 belongs to no list, so each Single below also proves the lists leave it
            // out.
            Db.Row(db, 4, "5", "会员消费", "", "<a/>", 3);
            Assert.Equal("待发", db.GetAllXml().Rows.Cast<DataRow>().Single()[0]);
            Assert.Equal("已发", db.GetAllXmlread().Rows.Cast<DataRow>().Single()[0]);
            Assert.Equal("失败", db.GetAllXmla().Rows.Cast<DataRow>().Single()[0]);
        }

        //Resend: every row of the list, or only those of one remark; null when the query fails.
        [Fact]
        public void SendAgainTakesTheRowsOfOneMarkAndRemark()
        {
            DbOperation db = Db.Fresh();
            Db.Row(db, 1, "1", "入住", "A", "<a/>", 2);
            Db.Row(db, 2, "1", "入住", "B", "<b/>", 2);
            Db.Row(db, 3, "1", "入住", "A", "<c/>", 0);
            // A null remark selects every flag 2 row, ids 1 and 2 in that order, and an empty
            // remark does the same for flag 0, giving only id 3.
            Assert.Equal(new[] { 1, 2 }, db.SendAgain(null, 2).Rows.Cast<DataRow>().Select(row => Convert.ToInt32(row["id"])));
            Assert.Equal(new[] { 3 }, db.SendAgain("", 0).Rows.Cast<DataRow>().Select(row => Convert.ToInt32(row["id"])));
            Assert.Equal("<b/>", db.SendAgain("B", 2).Rows.Cast<DataRow>().Single()["s_xml"]);
            db.CloseDateBase();
            // On a closed connection the query fails and SendAgain returns null instead of
            // throwing.
            Assert.Null(db.SendAgain("", 2));
        }

        //Hotel registration without a hotel row, and the hotel code stored.
        [Fact]
        public void HotelCodeIsStoredAndItsRequestRowsDeleted()
        {
            DbOperation db = Db.Fresh();
            Assert.Equal("", db.GetHotelInformationXml());
            Db.Exec(db, "insert into hotels (hotelname, phone) values ('A&B酒店', '0571')");
            Db.Row(db, 1, "6", "生成酒店代码", "", "", 0);
            Db.Row(db, 2, "1", "入住", "", "<a/>", 0);
            // Only name and phone go into the XML, with & escaped as &amp;.
            Assert.Equal("<hotel><hotelName>A&amp;B酒店</hotelName><phone>0571</phone></hotel>", db.GetHotelInformationXml());
            // The code lands both in the table, read back by GetHotelCode, and in _qlyHotelCode;
            // afterwards the pending list holds only the 入住 row, not the yt 6 row.
            db.UpdateHotelCode("QLY0042");
            Assert.Equal("QLY0042", db.GetHotelCode());
            Assert.Equal("QLY0042", db._qlyHotelCode);
            Assert.Equal("入住", db.GetAllXml().Rows.Cast<DataRow>().Single()[0]);
        }

        //A booking already stored is updated and offered again, a new one inserted.
        [Fact]
        public void BookSyncUpdatesOrInsertsEachBooking()
        {
            DbOperation db = Db.Fresh();
            Db.Exec(db, "insert into t_xml_down (orderno, s_xml, isupload) values ('W1', 'old', 1)");
            results bookings = ResolveXml.DeserializeXML<results>("<results><result>0</result><resData>"
                + "<obj name=\"booking\"><filed title=\"orderNo\">W1</filed><filed title=\"room\">101</filed></obj>"
                + "<obj name=\"booking\"><filed title=\"orderNo\">W2</filed></obj></resData></results>");
            db.BookSync(bookings);
            // The order numbers of the synced bookings come back comma-joined, W1 then W2.
            Assert.Equal("W1,W2", db.UpLoadOrderResult());
            Assert.Equal("", db._isUpdateF);
            // A sum of 0 means the updated W1 was reset to isupload 0 and the inserted W2 starts
            // at 0.
            Assert.Equal(0, Convert.ToInt32(Db.Scalar(db, "select sum(isupload) from t_xml_down")));
            string xml = (string)Db.Scalar(db, "select s_xml from t_xml_down where orderno = 'W1'");
            // W1's s_xml was replaced by the new booking object, whose field 1 holds the room 101.
            Assert.Equal("101", ResolveXml.DeserializeXML<obj>(xml).filed[1].filed);
        }
    }
}
