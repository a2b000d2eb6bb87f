/*
 * The static constructor starts qlyServiceStub.Program.Main on a background thread, handing it a
 * temp file of three bookings and the port of the first configured client endpoint, then polls
 * heartBeatMon until the service answers "0". The tests share that one client: each seeds a fresh
 * database through DbOperation, passes its output to a service call and checks the reply, mostly
 * through ResolveXml.
 */
using System.Configuration;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Configuration;
using System.Threading;
using qlyClients.qlyService;
using qlyPublicLibary;
using Xunit;

namespace tests
{
    //What reaches the QLY web service, against stubs/qlyServiceStub.
    public class ServiceTests
    {
        private static readonly MelrevioServiceClient Client;

        static ServiceTests()
        {
            //Mono's WCF resolves a config contract name by loading every type of every assembly, and
            //qlyClients.exe's WPF types don't load on Mono, so the configured endpoint is handed in.
            ChannelEndpointElement endpoint = ((ClientSection)ConfigurationManager.GetSection("system.serviceModel/client")).Endpoints[0];
            // Two bookings belong to H1 and one to H9, so orderSync("H1") is expected to return
            // only W1 and W2.
            string bookings = Path.GetTempFileName();
            File.WriteAllText(bookings, "<results><resData>"
                + "<obj name=\"booking\"><filed title=\"orderNo\">W1</filed><filed title=\"hotelCode\">H1</filed></obj>"
                + "<obj name=\"booking\"><filed title=\"orderNo\">W2</filed><filed title=\"hotelCode\">H1</filed></obj>"
                + "<obj name=\"booking\"><filed title=\"orderNo\">W9</filed><filed title=\"hotelCode\">H9</filed></obj></resData></results>");
            // A background thread, so the service loop cannot keep the test process alive.
            new Thread(() => qlyServiceStub.Program.Main(new[] { bookings, endpoint.Address.Port.ToString() })) { IsBackground = true }.Start();
            // Up to 50 tries 100 ms apart give the service about five seconds to start listening;
            // if none answers, Client is left as the last one built and the tests fail on their
            // first call.
            for (int i = 0; i < 50; i++)
            {
                // A fresh client each try, since one whose call failed with a communication error
                // can be left faulted and unusable.
                Client = new MelrevioServiceClient(new BasicHttpBinding(), new EndpointAddress(endpoint.Address));
                if (Answers())
                {
                    break;
                }
                Thread.Sleep(100);
            }
        }

        private static bool Answers()
        {
            try
            {
                return Client.heartBeatMon() == "0";
            }
            catch (CommunicationException)
            {
                return false;
            }
        }

        //The waiting rows are raised and each row's XML uploaded; a task 001 comes back.
        [Fact]
        public void UploadOfPendingRows()
        {
            DbOperation db = Db.Fresh();
            Db.Row(db, 1, "1", "入住", "", "<guest><name>张三</name></guest>", 0);
            // Unclosed XML, used below to get a rejection.
            Db.Row(db, 2, "1", "入住", "", "<guest>", 0);
            string raised = null;
            db.PropertyChanged += (sender, e) => raised = e.PropertyName;
            db.SocketSend();
            Assert.Equal("DataTableSend", raised);
            Assert.Equal(2, db.DataTableSend.Rows.Count);

            string accepted = Client.upload(db.DataTableSend.Rows[0]["s_xml"].ToString());
            Assert.Equal("0", ResolveXml.ResoveResultXmlString(accepted)["result"]);
            results reply = ResolveXml.DeserializeXML<results>(accepted);
            // The reply carries one resData object whose three field values are 001, a label and
            // 0.
            Assert.Equal(new[] { "001", "预订信息", "0" }, reply.resData.Single().filed.Select(f => f.filed));

            var rejected = ResolveXml.ResoveResultXmlString(Client.upload(db.DataTableSend.Rows[1]["s_xml"].ToString()));
            Assert.Equal("1", rejected["result"]);
            Assert.NotEqual("", rejected["resMessage"]);
        }

        //The hotel's bookings stored in t_xml_down and confirmed back.
        [Fact]
        public void BookingsArePulledStoredAndConfirmed()
        {
            DbOperation db = Db.Fresh();
            db.BookSync(ResolveXml.DeserializeXML<results>(Client.orderSync("H1")));
            // Only H1's two bookings are stored, both waiting with isupload 0.
            Assert.Equal("W1,W2", db.UpLoadOrderResult());
            Assert.Equal(2, System.Convert.ToInt32(Db.Scalar(db, "select count(1) from t_xml_down where isupload = 0")));
            Assert.Equal("0", Client.updateOrderState("H1", db.UpLoadOrderResult()));

            db.BookSync(ResolveXml.DeserializeXML<results>(Client.orderSync("H1")));
            // Confirming the same orders a second time gets 2 instead of 0.
            Assert.Equal("2", Client.updateOrderState("H1", db.UpLoadOrderResult()));
        }

        //An unknown phone, the hotel's details uploaded, then its new code stored.
        [Fact]
        public void HotelIsRegisteredAndItsCodeStored()
        {
            DbOperation db = Db.Fresh();
            Db.Exec(db, "insert into hotels (hotelname, phone) values ('西湖酒店', '0571-1')");
            string phone = db.GetHotelPhone();
            // An unknown phone gets 1; after the hotel details are uploaded the same phone gets a
            // code starting with QLY.
            Assert.Equal("1", Client.hotelCodePush(phone));
            Assert.Equal("0", ResolveXml.ResoveResultXmlString(Client.upload(db.GetHotelInformationXml()))["result"]);
            string code = Client.hotelCodePush(phone);
            Assert.StartsWith("QLY", code);
            db.UpdateHotelCode(code);
            Assert.Equal(code, db.GetHotelCode());
        }

        //Re-initialisation and the heartbeat reach the service.
        [Fact]
        public void InitAndHeartbeatReachTheService()
        {
            DbOperation db = Db.Fresh();
            Db.Exec(db, "insert into hotels (hotelcode) values ('H1')");
            // The code read back from the hotel row is what initSwapData receives.
            Assert.Equal("0", Client.initSwapData(db.GetHotelCode(), "member"));
            Assert.Equal("0", Client.heartBeatMon());
        }
    }
}
