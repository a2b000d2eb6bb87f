/*
 * Holds one ADO.NET connection, built by the factory named in the providerName of connection
 * string qly, and runs every hotel query on it with positional parameters. Until ConncetDateBase
 * succeeds, Query returns null and Execute returns -1, because Command has no open connection and
 * both methods log errors instead of throwing. Public fields cache the hotels row and the last
 * BookSync outcome. The five properties raise PropertyChanged, which also fires on SocketFactory's
 * reader threads when they call SocketSend or set IsHaveHotelCode or IsInitType.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using log4net;

namespace qlyPublicLibary
{
    /// <summary>
    /// 酒店数据库操作类：连接字符串qly的providerName选择ADO.NET提供程序
    /// </summary>
    public class DbOperation : INotifyPropertyChanged
    {
        private readonly ILog _log = LogManager.GetLogger("AllLog");

        private DbConnection _connection;

        //与MainWindow共用的数据库命令
        public DbCommand _command;

        //本机IP和计算机名
        public string _localIp = Dns.GetHostAddresses(Dns.GetHostName()).First(ip => ip.AddressFamily == AddressFamily.InterNetwork).ToString();
        public string _localName = Environment.MachineName;

        //配置文件中的分钟数
        public string _connectDataBaseMinute = ConfigurationManager.AppSettings["connectDataBaseMinute"];
        public string _autoSendTimeHour = ConfigurationManager.AppSettings["autoSendTimeHour"];

        //hotels表中的酒店代码和服务器电脑
        public string _qlyHotelCode;
        public string _qlyIpSer;
        public string _qlyPortSer;
        public string _qlyLocalNameSer;

        //预订更新成功和失败的订单号
        public string _isUpdateS;
        public string _isUpdateF;

        public bool isRunUpload;

        //socket最后接收信息的时间
        public DateTime _getSocketTime;

        public event PropertyChangedEventHandler PropertyChanged;

        private DataTable _dataTableSend;
        private bool _isInter;
        private string _isInitType;
        private bool _connectDbStatas;
        private bool _isHaveHotelCode;

        public DataTable DataTableSend { get { return _dataTableSend; } set { Set(ref _dataTableSend, value); } }
        public bool IsInter { get { return _isInter; } set { Set(ref _isInter, value); } }
        public string IsInitType { get { return _isInitType; } set { Set(ref _isInitType, value); } }
        public bool ConnectDbStatas { get { return _connectDbStatas; } set { Set(ref _connectDbStatas, value); } }
        public bool IsHaveHotelCode { get { return _isHaveHotelCode; } set { Set(ref _isHaveHotelCode, value); } }

        /// <summary>
        /// CallerMemberName fills name with the calling property, for example IsInitType. No
        /// equality check is made, so assigning the same value still raises the event.
        /// </summary>
        private void Set<T>(ref T field, T value, [CallerMemberName] string name = null)
        {
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        //连接数据库，失败时返回false
        public bool ConncetDateBase()
        {
            try
            {
                // A missing qly entry leaves qly null, and the resulting exception is caught below
                // like any other, giving false.
                ConnectionStringSettings qly = ConfigurationManager.ConnectionStrings["qly"];
                _connection = DbProviderFactories.GetFactory(qly.ProviderName).CreateConnection();
                _connection.ConnectionString = qly.ConnectionString;
                _connection.Open();
                // Shared command for callers outside this class; the methods here build a fresh
                // command per call through Command instead.
                _command = _connection.CreateCommand();
                ConnectDbStatas = true;
                return true;
            }
            catch (Exception ex)
            {
                _log.Error(ex.Message);
                ConnectDbStatas = false;
                return false;
            }
        }

        public void CloseDateBase()
        {
            try
            {
                _connection?.Close();
            }
            catch (Exception ex)
            {
                _log.Error(ex.Message);
            }
        }

        //按schema.sql建表，已有的表不变
        public void UpdateDateBase()
        {
            string schema;
            // schema.sql is an embedded resource; if it is absent, the null stream throws out of
            // this method, since only execution is inside try.
            using (StreamReader reader = new StreamReader(typeof(DbOperation).Assembly.GetManifestResourceStream("schema.sql")))
            {
                schema = reader.ReadToEnd();
            }
            // Each semicolon ends a statement and blank pieces are skipped; a statement that
            // throws is logged at Info and the rest still run.
            foreach (string sql in schema.Split(';').Where(s => s.Trim() != ""))
            {
                try
                {
                    Command(sql).ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    _log.Info(ex.Message);
                }
            }
        }

        public void GetHotels()
        {
            // Each value is the first hotels row's column as text, or "" when there is no row or
            // the query fails.
            _qlyHotelCode = Hotel("hotelcode");
            _qlyIpSer = Hotel("qlyip");
            _qlyPortSer = Hotel("qlyport");
            _qlyLocalNameSer = Hotel("qlyname");
        }

        //本机设为服务器
        public void UpdateSerAndPortForQLY()
        {
            _qlyIpSer = _localIp;
            _qlyPortSer = ConfigurationManager.AppSettings["socketPort"];
            _qlyLocalNameSer = _localName;
            // No where clause, so every hotels row gets this machine's address, its configured
            // socketPort and its name.
            Execute("update hotels set qlyip = @p0, qlyport = @p1, qlyname = @p2", _qlyIpSer, _qlyPortSer, _qlyLocalNameSer);
        }

        //待发送、发送失败、已发送
        public DataTable GetAllXml() { return XmlList(0); }
        public DataTable GetAllXmla() { return XmlList(2); }
        public DataTable GetAllXmlread() { return XmlList(1); }

        private DataTable XmlList(int flag)
        {
            return Query("select zyt, remark, id, yt, flag, s_xml from t_xml_updown where flag = @p0 order by id", flag);
        }

        public void SocketSend()
        {
            // An empty table replaces a failed query's null, so DataTableSend is never set to null
            // here.
            DataTableSend = SendAgain("", 0) ?? new DataTable();
        }

        //flag为mark的记录，remark不为空时只取该remark的记录；查询失败返回null
        public DataTable SendAgain(string remark, int mark)
        {
            string sql = "select id, yt, zyt, s_xml from t_xml_updown where flag = @p0";
            // Null and "" take the same branch; for example, SendAgain("", 0) returns every flag-0
            // row.
            return string.IsNullOrEmpty(remark)
                ? Query(sql + " order by id", mark)
                : Query(sql + " and remark = @p1 order by id", mark, remark);
        }

        //每个obj是一条预订，以orderNo为键更新或插入t_xml_down
        public void BookSync(results results)
        {
            List<string> stored = new List<string>();
            List<string> failed = new List<string>();
            foreach (obj booking in results.resData)
            {
                // Text of the first filed titled orderNo, or null if there is none; Command sends
                // a null as DBNull.
                string orderNo = booking.filed.FirstOrDefault(f => f.title == "orderNo")?.filed;
                StringBuilder xml = new StringBuilder();
                using (XmlWriter writer = XmlWriter.Create(xml, new XmlWriterSettings { OmitXmlDeclaration = true }))
                {
                    // The empty namespaces drop the xsi and xsd declarations and the settings drop
                    // the XML declaration, so s_xml holds just the obj element.
                    new XmlSerializer(typeof(obj)).Serialize(writer, booking, new XmlSerializerNamespaces(new[] { XmlQualifiedName.Empty }));
                }
                // Updates first and inserts only when no row matched. A -1 error from the update
                // skips the insert and counts the order as failed.
                int count = Execute("update t_xml_down set s_xml = @p0, isupload = 0 where orderno = @p1", xml.ToString(), orderNo);
                if (count == 0)
                {
                    // Placeholders bind by name: @p0 is the XML and @p1 the order number, because
                    // Command numbers values by argument position.
                    count = Execute("insert into t_xml_down (orderno, s_xml, isupload) values (@p1, @p0, 0)", xml.ToString(), orderNo);
                }
                (count > 0 ? stored : failed).Add(orderNo);
            }
            // For example, stored A1 and A3 with failed A2 give "A1,A3" and "A2", and a null order
            // number joins as an empty entry. Both lists replace the previous call's.
            _isUpdateS = string.Join(",", stored);
            _isUpdateF = string.Join(",", failed);
        }

        public string UpLoadOrderResult()
        {
            return _isUpdateS;
        }

        public string GetHotelCode() { return Hotel("hotelcode"); }
        public string GetHotelPhone() { return Hotel("phone"); }

        public string GetHotelInformationXml()
        {
            DataTable hotels = Query("select hotelname, phone from hotels");
            if (hotels == null || hotels.Rows.Count == 0)
            {
                return "";
            }
            // Gives <hotel><hotelName>…</hotelName><phone>…</phone></hotel> from the first hotels
            // row, on one line.
            return new XElement("hotel", new XElement("hotelName", hotels.Rows[0]["hotelname"]),
                new XElement("phone", hotels.Rows[0]["phone"])).ToString(SaveOptions.DisableFormatting);
        }

        public void UpdateHotelCode(string code)
        {
            _qlyHotelCode = code;
            Execute("update hotels set hotelcode = @p0", code);
            // Runs whether or not the update succeeded and removes every t_xml_updown row whose yt
            // is "6"; the update above touches every hotels row.
            Execute("delete from t_xml_updown where yt = @p0", "6");
        }

        private string Hotel(string column)
        {
            // The column name goes into the SQL text rather than being bound, and every caller
            // here passes a fixed name. A NULL cell gives "" through DBNull's ToString.
            DataTable hotels = Query("select " + column + " from hotels");
            return hotels != null && hotels.Rows.Count > 0 ? hotels.Rows[0][0].ToString() : "";
        }

        private DbCommand Command(string sql, params object[] values)
        {
            // Makes a new command per call on the shared connection; values bind as @p0, @p1 and
            // so on in argument order, with null sent as DBNull.
            DbCommand command = _connection.CreateCommand();
            command.CommandText = sql;
            for (int i = 0; i < values.Length; i++)
            {
                DbParameter parameter = command.CreateParameter();
                parameter.ParameterName = "@p" + i;
                parameter.Value = values[i] ?? DBNull.Value;
                command.Parameters.Add(parameter);
            }
            return command;
        }

        //查询失败时返回null
        private DataTable Query(string sql, params object[] values)
        {
            try
            {
                DataTable table = new DataTable();
                // The reader is disposed before the table is returned, so it stays open only while
                // the table loads.
                using (DbDataReader reader = Command(sql, values).ExecuteReader())
                {
                    table.Load(reader);
                }
                return table;
            }
            catch (Exception ex)
            {
                _log.Error(ex.Message);
                return null;
            }
        }

        //执行失败时返回-1
        private int Execute(string sql, params object[] values)
        {
            try
            {
                // The provider's affected-row count, for example 0 when an update matches nothing,
                // which BookSync uses to choose the insert.
                return Command(sql, values).ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                _log.Error(ex.Message);
                return -1;
            }
        }
    }
}
