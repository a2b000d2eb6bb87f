/*
 * Keeps a local hotel database and a remote service in step: it uploads queued XML rows, pulls
 * bookings back, fetches the hotel code and reports link and database status. A DispatcherTimer
 * re-checks the database connection and starts an automatic upload once the last socket contact is
 * older than a set number of minutes. On the machine named as server it also runs a 30-second
 * heartbeat thread and the socket server. Most work is driven from dbOperation's PropertyChanged
 * event, which dispatches on property names such as DataTableSend, IsInter and ConnectDbStatas.
 * Worker threads share dbOperation._command, the dic and results fields, and the isRunUpload flag;
 * UI updates go back through the Dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.Net;
using System.Media;
using System.Threading;
using log4net;
using qlyClients.qlyService;
using qlyPublicLibary;
using SocketLibrary;
using System.Windows.Forms;
using Application = System.Windows.Application;
using Button = System.Windows.Controls.Button;
using CheckBox = System.Windows.Controls.CheckBox;
using ComboBox = System.Windows.Controls.ComboBox;
using DataGrid = System.Windows.Controls.DataGrid;
using Icon = System.Drawing.Icon;
using Label = System.Windows.Controls.Label;
using MessageBox = System.Windows.MessageBox;
using Point = System.Windows.Point;
using TextBox = System.Windows.Controls.TextBox;
using TimeSpan = System.TimeSpan;

namespace qlyClients
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        #region 初始化变量

        /// <summary>
        /// Every message in this window goes to the logger named "AllLog".
        /// </summary>
        private ILog _log = LogManager.GetLogger("AllLog");

        //忙碌提示控件
        private BusyDecorator busy;

        //同步中判断
        private bool isstart = false;

        //初始化db操作类
        DbOperation dbOperation;

        //心跳线程
        private Thread _heartBeat;

        //心跳时间间隔
        private TimeSpan _timeSpan;

        //socket服务
        private SocketFactory factory;

        //系统左下角通知托盘程序
        private System.Windows.Forms.NotifyIcon notifyIcon;

        //加载数据库语句时光标开始旋转
        System.Windows.Media.Animation.Storyboard story;

        //自动上传xml文件线程
        private Thread _autoUpload;

        //千里眼服务类
        qlyClients.qlyService.MelrevioServiceClient qlySerivce = new MelrevioServiceClient();

        //定时检查连接数据库连接
        DispatcherTimer connectDbTimer = new DispatcherTimer();

        //连接数据库失败计数
        private int _failedCount;

        //获取当前时间
        private DateTime _currentTime;

        //返回的xml转换的对象实体
        private results results;

        //获取预订信息次数
        private int getCount;

        //返回结果集的字典集
        
        Dictionary<string, string> dic = new Dictionary<string, string>();

        //操作系统配置文件
        System.Configuration.Configuration config = System.Configuration.ConfigurationManager.OpenExeConfiguration(System.Configuration.ConfigurationUserLevel.None);

        //再次发送
        private bool _isSendAgain;

        //发送是否成功
        private bool _isSuccess;

        //提示内容
        private string _contentTilp;

        //控制心跳线程只启动一次
        private bool _isStartHearBeat;

        //记录心跳连接MSG结果
        private string _heartBeatMonResult = "";

        //连续访问超时次数
        private int _timeOutCount;
        
        //连续访问网络不通次数
        private int _otherTimeOutCount;
       
        //千里眼返回的预订订单结果
        private results ydresults;

        //订单std结果
        private string _upLoadOrderResult;

        //千里眼系统对更改预订结果
        private string _upLoadOrderYdResult;

        //手工获取预订次数
        private int _isCount;

        //控制socket只启动一次
        private bool _isStartSocket;

        //判断上次是否上载失败
        private bool _isHaveUpLoad = true;

        //重新发送线程
        private Thread _threadLoading;

        /// <summary>
        /// Resend state: ButtonBase_OnClick fills these on the UI thread, and SendAgain and
        /// GetHotelCodeMothod read them later on a worker thread; mark 0 means the first tab's grid
        /// and 2 the second's.
        /// </summary>
        private string remark;
        private string zyt;
        private DataRowView dataRowView;
        private int mark;

        //socket关闭线程
        private Thread _socketCloseThreading;

        #endregion
        /// <summary>
        /// Builds the helpers and makes a first database connection. If this machine's name equals
        /// the configured server name, it also takes the server role: the heartbeat thread, the
        /// socket server and a locked "is local" checkbox. It then starts the periodic connection
        /// check.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
            busy = new BusyDecorator(canvas_bu);
            dbOperation = new DbOperation();
            // Starting at 1 rather than 0 means the first "0" heartbeat reply counts as a recovery
            // and sets dbOperation.IsInter to true.
            _timeOutCount = 1;
            //绑定dbOperation类的事件PropertyChanged，该类中属性改变时会触发该方法
            dbOperation.PropertyChanged += dbOperation_PropertyChanged;
            qlyServiceIp.Content = dbOperation._localIp;
            factory = new SocketFactory(dbOperation);
            notifyIcon = new System.Windows.Forms.NotifyIcon();
            // The timer's auto-upload gap is measured from this time, so no automatic upload
            // starts within the first _autoSendTimeHour minutes after launch.
            dbOperation._getSocketTime = DateTime.Now;
            //首次连接数据库
            if (dbOperation.ConncetDateBase())
            {
                // Only the first successful connection calls UpdateDateBase; the reconnect path in
                // the timer calls GetHotels but not this.
                dbOperation.UpdateDateBase();
                dbOperation.GetHotels();

                //如果该电脑为服务器电脑，则自动启动酒店中间系统监控服务
                if (dbOperation._qlyLocalNameSer == dbOperation._localName)
                {
                    // Heartbeat and socket server start here without checking _isStartHearBeat or
                    // _isStartSocket, because nothing has started them yet at construction.
                    dbOperation.UpdateSerAndPortForQLY();
                    StartHearBeat();
                    StratSocket();
                    isLocalCb.IsChecked = true;
                    isLocalCb.IsEnabled = false;
                    qlyServiceIp.Content = dbOperation._localIp+"(本机)";
                }
                else
                {
                    isLocalCb.IsEnabled = true;
                    tbstatus.Visibility = Visibility.Hidden;
                    status.Visibility = Visibility.Hidden;
                }
                // Setting this raises the ConnectDbStatas branch of the handler, which turns the
                // label green or red.
                dbOperation.ConnectDbStatas = true;
                xmlList.DataContext = dbOperation.GetAllXml();
            }
            else
            {
                dbOperation.ConnectDbStatas = false;
            }
        
            // The TimeSpan arguments are hours, minutes and seconds, so a setting of "5" gives a
            // 5-minute interval; the setting must parse as an integer or the constructor throws.
            connectDbTimer.Interval = new TimeSpan(0, 0, Convert.ToInt32(dbOperation._connectDataBaseMinute),0);
            connectDbTimer.Tick += connectDbTimer_Tick;
            connectDbTimer.Start();
        }
        //定时检查数据库连接
        private void connectDbTimer_Tick(object sender, EventArgs e)
        {
            // Runs on the UI thread. A throwing scalar query is how a lost connection is detected;
            // it sends control to the catch block, which reconnects.
            try
            {
                //现在的时间  
                _currentTime = DateTime.Now;
                // Uses the shared _command object, which upload threads may also be using.
                dbOperation._command.CommandText = "select count(1) from hotels";
                int i = Convert.ToInt32(dbOperation._command.ExecuteScalar());
                if (i < 0)
                {
                    _failedCount++;
                }
                //自动上传xml文件
                TimeSpan start = new TimeSpan(_currentTime.Ticks);
                TimeSpan end = new TimeSpan(dbOperation._getSocketTime.Ticks);
                // Example: now 10:30 and _getSocketTime 10:00 gives 30 minutes; with
                // _autoSendTimeHour "20", 30 > 20 and an upload thread starts.
                TimeSpan subtractTime = start.Subtract(end).Duration();
                // The whole gap in minutes; Duration() makes the gap positive even if
                // _getSocketTime lies in the future.
                int subtractValue = (int)subtractTime.TotalMinutes;
                if (subtractValue > Convert.ToInt32(dbOperation._autoSendTimeHour))
                {
                    _log.Info(string.Format("-----------------------socket通讯最后接收信息于{0}分钟前,开始自动上传xml数据--------------------------", dbOperation._autoSendTimeHour));
                    busyBorder.Visibility = Visibility.Visible;
                    // SocketSend runs on its own thread so the UI thread is not blocked; the busy
                    // border is hidden later by the DataTableSend handler's finally block.
                    _autoUpload = new Thread(dbOperation.SocketSend);
                    _autoUpload.Start();

                }
                // Reached only when the query did not throw, so the failure count resets after
                // every good check.
                _failedCount = 0;
            }
            catch (Exception ex)
            {
                _log.Error(ex.Message);
                // The count is at least 1 after this increment, so every failed check leads to a
                // reconnect attempt.
                _failedCount++;
                if (_failedCount > 0)
                {
                    dbOperation.ConnectDbStatas = false;
                    dbOperation.CloseDateBase();
                    // On reconnect the server-role set-up runs again, but the two flags stop a
                    // second heartbeat loop or socket server from starting.
                    if (dbOperation.ConncetDateBase())
                    {
                        dbOperation.GetHotels();
                        //如果该电脑为服务器电脑，则自动启动酒店中间系统监控服务
                        if (dbOperation._qlyLocalNameSer == dbOperation._localName)
                        {
                            dbOperation.UpdateSerAndPortForQLY();
                            if (_isStartHearBeat == false)
                            {
                                StartHearBeat();
                            }
                            if (_isStartSocket == false)
                            {
                                StratSocket();
                            }
                            isLocalCb.IsChecked = true;
                            isLocalCb.IsEnabled = false;
                            qlyServiceIp.Content = dbOperation._localIp + "(本机)";
                        }
                        else
                        {
                            tbstatus.Visibility = Visibility.Hidden;
                            status.Visibility = Visibility.Hidden;
                        }


                    }
                }
            }         
          
        }
        //当dbOperation类中的属性改变时触发
        void dbOperation_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            //开始上传xml
            if (e.PropertyName == "DataTableSend")
            {
                // Reset for each batch: the booking pull loop below runs at most once per batch,
                // and getCount limits its calls.
                _isHaveUpLoad = true;
                getCount = 0;
                if (dbOperation.DataTableSend == null)
                    return;
                try
                {

                    // Each row is handled in turn on the thread that raised the event; UI changes
                    // are posted with BeginInvoke because that thread may not be the UI thread.
                    for (int i = 0; i < dbOperation.DataTableSend.Rows.Count; i++)
                    {
                        Dispatcher.BeginInvoke(new Action(() =>
                        {
                            busyBorder.Visibility = Visibility.Visible;
                        }));
                        dbOperation.isRunUpload = true;
                        // Rows must have s_xml, id, yt and zyt columns; a missing column throws,
                        // and the catch ends the whole batch.
                        string s_xml = dbOperation.DataTableSend.Rows[i]["s_xml"].ToString();
                        int id = Convert.ToInt32(dbOperation.DataTableSend.Rows[i]["id"]);
                        string yt = dbOperation.DataTableSend.Rows[i]["yt"].ToString();
                        string zyt = dbOperation.DataTableSend.Rows[i]["zyt"].ToString();
                        //生成酒店代码
                        if (yt == "6" && zyt == "生成酒店代码")
                        {
                            GetHotelCodeMothod();
                        }
                        else
                        {
                           
                            _log.Info("-----------------上传xml--------" + s_xml);

                            // Member-info and member-spending rows are not uploaded; they are only
                            // marked flag 3.
                            if (zyt == "获取会员信息" || zyt == "会员消费")
                            {
                                dbOperation._command.CommandText = string.Format("update  t_xml_updown set flag = 3 where id = {0}", id);
                                dbOperation._command.ExecuteNonQuery();
                            }
                            else
                            {
                                // Flags written back: 1 when the service's result is "0", 2
                                // otherwise. The service's reply is then read for follow-up tasks.
                                string result = qlySerivce.upload(s_xml);
                                dic = ResolveXml.ResoveResultXmlString(result);
                                if (dic["result"] == "0")
                                {
                                    dbOperation._command.CommandText = string.Format("update  t_xml_updown set flag = 1 where id = {0}", id);
                                    dbOperation._command.ExecuteNonQuery();
                                }
                                else
                                {
                                    dbOperation._command.CommandText = string.Format("update  t_xml_updown set flag = 2 where id = {0}", id);
                                    dbOperation._command.ExecuteNonQuery();
                                    _log.Error(s_xml);
                                    _log.Error(dic["resMessage"]);
                                }
                                _log.Info(string.Format("----------------------------{0}-------------", result));
                                // The same reply is parsed twice: once into dic for the result
                                // code, and once into a results object for its task list.
                                results = ResolveXml.DeserializeXML<results>(result);
                                for (int j = 0; j < results.resData.Count; j++) //获取返回值个数
                                {

                                    // Reads fields 0 to 2 of each returned object, so each must
                                    // carry at least three fields; fewer throws and the catch ends
                                    // the batch. The "001" task code triggers the booking pull.
                                    for (int k = 0; k < 3; k++)  //获取添任务个数
                                    {
                                        switch (results.resData[j].filed[k].filed)
                                        {
                                            case "001":
                                                // Pulls bookings until the order service answers "2"
                                                // or "0", at most five times a batch.
                                                while (_isHaveUpLoad)
                                                {
                                                    //调用预订信息
                                                    _log.Info("-----获取预订信息-----------------------------------");
                                                    getCount++;
                                                    string orderSyncData = qlySerivce.orderSync(dbOperation._qlyHotelCode);
                                                    _log.Info(orderSyncData);
                                                    ydresults = ResolveXml.DeserializeXML<results>(orderSyncData);
                                                    //更新预订信息
                                                    dbOperation.BookSync(ydresults);
                                                    _upLoadOrderResult = dbOperation.UpLoadOrderResult();
                                                    //上传更改结果
                                                    _upLoadOrderYdResult = qlySerivce.updateOrderState(dbOperation._qlyHotelCode, _upLoadOrderResult);
                                                    // The t_xml_down upload mark is set when either of
                                                    // dbOperation's update strings is non-empty after
                                                    // BookSync.
                                                    if (!string.IsNullOrEmpty(dbOperation._isUpdateS) ||
                                                        !string.IsNullOrEmpty(dbOperation._isUpdateF))
                                                    {
                                                        dbOperation._command.CommandText = "update t_xml_down set isupload = 1";
                                                        dbOperation._command.ExecuteNonQuery();
                                                    }
                                                    _log.Info(_upLoadOrderYdResult+"--------"+getCount.ToString());
                                                    // Example: replies "1", "1", "1", "1", "1" stop the
                                                    // loop after the fifth call, because getCount
                                                    // reaches 5.
                                                    if (_upLoadOrderYdResult == "2"||_upLoadOrderYdResult == "0"||getCount >= 5)
                                                    {
                                                        _isHaveUpLoad = false;
                                                    } 
                                                }
                                                break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                   
                }
                catch (Exception ex)
                {
                    _log.Error(ex.Message);
                }
                finally
                {
                    // Runs on success or failure: it lets manual resends and tab changes proceed
                    // again, cancels the shared command and refreshes the pending grid.
                    dbOperation.isRunUpload = false;
                    dbOperation._command.Cancel();
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        busyBorder.Visibility = Visibility.Hidden;
                    }));
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        xmlList.DataContext = dbOperation.GetAllXml();
                    }));
                }
            }
            //获取酒店代码
            if (e.PropertyName == "IsHaveHotelCode")
            {
                try
                {
                    GetHotelCodeMothod();
                }
                catch (Exception ex)
                {
                    _log.Error(ex.Message);
                }
            }
            //获取socket通知
            if (e.PropertyName == "IsInter")
            {
                // IsInter is set true by the heartbeat when the link comes back, so a restored
                // connection immediately triggers a socket send.
                if (dbOperation.IsInter)
                {
                    dbOperation.SocketSend();
                }
            }
            //当获取初始化类型
            if (e.PropertyName == "IsInitType")
            {
                try
                {
                    // Maps the requested initialisation type to the scope name sent to
                    // initSwapData: 1 rooms, 2 members, 3 both, 4 all; any other value sends
                    // nothing.
                    switch (dbOperation.IsInitType)
                    {

                        case "1":
                            qlySerivce.initSwapData(dbOperation.GetHotelCode(), "guestRoom");
                            break;
                        case "2":
                            qlySerivce.initSwapData(dbOperation.GetHotelCode(), "member");
                            break;
                        case "3":
                            qlySerivce.initSwapData(dbOperation.GetHotelCode(), "guestRoomAndMember");
                            break;
                        case "4":
                            qlySerivce.initSwapData(dbOperation.GetHotelCode(), "all");
                            break;
                    }
                }
                catch (Exception ex)
                {
                    _log.Error(ex.Message);
                }

            }
            //数据库连接状态（做最低限度的判断）
            if (e.PropertyName == "ConnectDbStatas")
            {
                // Sets the label directly, without the Dispatcher.
                if (dbOperation.ConnectDbStatas)
                {
                    DBstatus.Content = "连接正常";
                    DBstatus.Foreground = new SolidColorBrush(Colors.Green);
                }
                else
                {

                    DBstatus.Content = "连接断开,系统正在重新连接...";
                    DBstatus.Foreground = new SolidColorBrush(Colors.Red);
                }
            }
           
          

        }

        //1 生成hotelcode
        /// <summary>
        ///  1 获取酒店电话号码
        ///  1.5 获取酒店代码
        ///  1.6 如果第一次获取酒店代没有获取到酒店代码,发送酒店信息
        ///  2 第二次获取酒店代码
        /// </summary>
        private void GetHotelCodeMothod()
        {
            // _contentTilp names the step in progress, so a caller that catches an exception can
            // report which step failed.
            _isSuccess = false;
            _contentTilp = "获取酒店电话号码";
            string HotelPhone = dbOperation.GetHotelPhone();
            //获取酒店电话
            _log.Info(_contentTilp + HotelPhone);
            _contentTilp = "第一次获取hotelcode";
            // A reply of "1" makes the method upload the hotel's details and ask again; any other
            // reply, including empty, is taken as the hotel code itself.
            string firstResult = qlySerivce.hotelCodePush(HotelPhone);
            _log.Info(_contentTilp + firstResult);
            //获取成功
            if (firstResult == "1")
            {
                // An empty details XML ends the method early with _isSuccess still false, and with
                // no UI feedback even on a resend.
                _contentTilp = "获取酒店信息的xml";
                string _xmlhotel = dbOperation.GetHotelInformationXml();
                _log.Info(_contentTilp + _xmlhotel);
                //没有获取到酒店信息
                if (string.IsNullOrEmpty(_xmlhotel))
                {
                    return;
                }
                _contentTilp = "上传酒店信息xml";
                string _sendHotelxmlResult = qlySerivce.upload(_xmlhotel);
                _log.Info(_contentTilp + "，返回值" + _sendHotelxmlResult);
                
                dic = ResolveXml.ResoveResultXmlString(_sendHotelxmlResult);
                _log.Info("解析返回值" +dic["result"]);
                // The second code request is made only when the detail upload reports result "0";
                // otherwise _isSuccess stays false.
                if (dic["result"] == "0")
                {
                    //再次获取hotelcode
                    _contentTilp = "第二次获取hotelcode";
                    firstResult = qlySerivce.hotelCodePush(HotelPhone);
                    _log.Info(_contentTilp + "，返回值" + firstResult);
                    // The code is stored only if the second reply is non-empty; otherwise
                    // _contentTilp stays at the second-request step and _isSuccess stays false.
                    if (!string.IsNullOrEmpty(firstResult))
                    {
                        _contentTilp = "更新本地数据hotels表";
                        dbOperation.UpdateHotelCode(firstResult);
                        _log.Info("清空xml表");
                      
                        _isSuccess = true;
                        _contentTilp = "操作成功";
                    }

                }
            }
            else
            {
                // Stores the first reply directly as the hotel code.
                _contentTilp = "更新本地数据hotels表";
                dbOperation.UpdateHotelCode(firstResult);
                _log.Info("直接清空xml表");
               
                _isSuccess = true;
                _contentTilp = "操作成功";
            }
            //再次发送xml
            if (_isSendAgain)
            {
                // Feedback appears only for a manual resend; calls from the upload batch leave the
                // UI alone. On success the grid row chosen in ButtonBase_OnClick is deleted.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    busy.StopDecorator();
                    if (!_isSuccess)
                    {
                        _contentTilp = _contentTilp + "失败";
                    }
                    LbStatus.Content = _contentTilp;
                    LbStatus.Visibility = Visibility.Visible;
                    if (_isSuccess)
                    {
                        dataRowView.Delete();
                    }
                }));

            }
        }

        private void button2_Click(object sender, RoutedEventArgs e)
        {
       
        }


        //测试日志
        private void button1_Click(object sender, RoutedEventArgs e)
        {

            _log.Debug("Test Dubeg");
            ResolveXml.TestLog();


           
           
        }

        //手工启动心跳
        private void button3_Click(object sender, RoutedEventArgs e)
        {



            if (_isStartHearBeat == false)
            {
                StartHearBeat();
            }



        }

        public void StartHearBeat()
        {
            // 30 seconds is the pause between heartbeat calls; the flag keeps the button and the
            // timer from starting a second loop.
            _timeSpan = new TimeSpan(0,0,0,30);
            _heartBeat = new Thread(HeartBeat);
            _heartBeat.Start();
            _isStartHearBeat = true;
        }

        /// <summary>
        /// 心跳方法，每隔30秒监控一次千里眼服务器
        /// </summary>
        public void HeartBeat()
        {
           

            // The loop never ends on its own; it stops only when the process exits.
            while (true)
            {
                try
                {

                    // Only a "0" reply counts as healthy. Any other reply leaves the counters and
                    // the status label unchanged.
                    _heartBeatMonResult = qlySerivce.heartBeatMon();
                    _log.Info("1111111111111111111111111111111111111"+_heartBeatMonResult);
                    if (_heartBeatMonResult == "0")
                    {
                        // A non-zero timeout count means the link was down or this is the first
                        // check, so IsInter is raised to resend pending data.
                        if (_timeOutCount >0)
                        {
                            dbOperation.IsInter = true;
                        }
                        _timeOutCount = 0;
                        _otherTimeOutCount = 0;
                        Dispatcher.BeginInvoke(new Action(() =>
                        {
                            status.Content = "网络正常";
                        }));
                        Dispatcher.BeginInvoke(new Action(() =>
                        {

                            status.Foreground = new SolidColorBrush(Colors.Green);
                        }));
                    }
                }
                catch (TimeoutException ex)
                {
                    if (_timeOutCount == 0)
                    {
                        _log.Error("连接网络超时");
                    }
                    Console.WriteLine(ex.Message);
                    // Example: three timeouts in a row bring the count to 3, turn the label red
                    // and clear IsInter. The next "0" reply sees the count above 0 and sets
                    // IsInter again.
                    _timeOutCount++;
                    if (_timeOutCount >= 3)
                    {
                        Dispatcher.BeginInvoke(new Action(() =>
                        {
                            status.Content = "网络已断开";
                        }));
                        Dispatcher.BeginInvoke(new Action(() =>
                        {

                            status.Foreground = new SolidColorBrush(Colors.Red);
                        }));
                        dbOperation.IsInter = false;
                    }
                }
                catch (Exception ex)
                {
                    if (_timeOutCount == 0)
                    {
                        _log.Error("网络连接失败");
                    }
                    Console.WriteLine(ex.Message);
                    // Errors other than timeouts have their own counter; five in a row only change
                    // the label and leave IsInter as it is.
                    _otherTimeOutCount ++;
                    if (_otherTimeOutCount >= 5)
                    {
                        Dispatcher.BeginInvoke(new Action(() =>
                        {
                            status.Content = "网络连接失败";
                        }));
                        Dispatcher.BeginInvoke(new Action(() =>
                        {

                            status.Foreground = new SolidColorBrush(Colors.Red);
                        }));
                    }

                }
              
                    
                // The sleep follows every outcome, so calls are spaced 30 seconds apart plus the
                // call's own duration.
                Thread.Sleep(_timeSpan);
            } 
        }
       

        //手工调用预定系统
        private void button4_Click(object sender, RoutedEventArgs e)
        {
            GetDownLoadDatabase();
          
        }

        //开启socket
        private void button5_Click(object sender, RoutedEventArgs e)
        {
            try
            {

                StratSocket();

               
                

            }
            catch (Exception ex)
            {
                _log.Error(ex.Message);
            }

        }

        //获取预订
        private void GetDownLoadDatabase()
        {
            // A fixed reply holding one "001" task lets the manual pull use the same
            // parse-and-switch path as the upload handler.
            string _prototype = @"<?xml version=""1.0"" encoding=""UTF-8""?><results><result>0</result><resMessage>操作成功</resMessage><updateTime /><resData><obj name=""PassTask""><filed title=""taskCode"">001</filed><filed title=""taskName"">预订信息</filed><filed title=""taskFlag"">0</filed></obj></resData></results>";
            results = ResolveXml.DeserializeXML<results>(_prototype);
            if (results.resData.Count > 0)
            {
                for (int i = 0; i < results.resData.Count; i++)
                {
                    switch (results.resData[i].filed[0].filed)//任务编号 
                    {
                        case "001":
                            //调用orderSync接口获取预订信息
                            _isHaveUpLoad = true;
                            _isCount = 0;
                            // _isCount runs 0 through 5, so at most six orderSync calls are made
                            // if the service never answers "2" or "0".
                            while (_isHaveUpLoad && _isCount <= 5)
                            {
                                string orderSyncData = qlySerivce.orderSync(dbOperation._qlyHotelCode);
                                //解析结果
                                ydresults = ResolveXml.DeserializeXML<results>(orderSyncData);
                                //插入更新预订记录
                                dbOperation.BookSync(ydresults);
                                _upLoadOrderYdResult = qlySerivce.updateOrderState(dbOperation._qlyHotelCode, dbOperation.UpLoadOrderResult());
                                // Unlike the upload path, this marks t_xml_down as uploaded only
                                // when the order service answers "2" or "0". A SQL failure is
                                // logged and the loop still stops.
                                if (_upLoadOrderYdResult == "2" || _upLoadOrderYdResult == "0")
                                {
                                    try
                                    {
                                        dbOperation._command.CommandText = "update t_xml_down set isupload = 1";
                                        dbOperation._command.ExecuteNonQuery();
                                    }
                                    catch (System.Data.SqlClient.SqlException ex)
                                    {
                                        _log.Error("更新t_xml_down上传标识为1失败=========" + ex.Message);

                                    }
                                    _isHaveUpLoad = false;
                                }
                                _isCount++;

                            }
                            break;
                       

                    }
                }
            }
        }


        //开启socket
        public void StratSocket()
        {
            try
            {
                // _isStartSocket is set only after StartServer returns, so a failed start can be
                // tried again on the timer's next reconnect.
                factory.StartServer(Convert.ToInt32(dbOperation._qlyPortSer));
                _isStartSocket = true;
            }
            catch (Exception ex)
            {
                _log.Error(ex.Message);
            }
           
        }

        //查看本地数据
        private void button6_Click(object sender, RoutedEventArgs e)
        {
            xmlList.DataContext = dbOperation.GetAllXml();
            xmlLista.DataContext = dbOperation.GetAllXmla();

        }

        /// <summary>
        /// 刷新
        /// </summary>
        private void button7_Click(object sender, RoutedEventArgs e)
        {
            xmlList.DataContext = dbOperation.GetAllXml();
        }

        /// <summary>
        /// 再次发送
        /// </summary>
        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {

            // Resends are refused while any upload has isRunUpload set, so two threads don't send
            // the same rows through the shared command.
            if (dbOperation.isRunUpload)
            {
                System.Windows.MessageBox.Show("系统正在自动上传,请稍后....");
                return;
            }
            try
            {
                busy.StartDecorator();
                // Tab 0 resends from the pending grid (mark 0); any other tab uses the second grid
                // (mark 2).
                if (tab.SelectedIndex == 0)
                {
                    dataRowView = xmlList.SelectedItem as DataRowView;
                    mark = 0;
                }
                else
                {
                    dataRowView = xmlLista.SelectedItem as DataRowView;
                    mark = 2;
                }
                // Column 0 of the selected row holds the sub-type and column 1 the remark; a null
                // selection throws, and the catch logs it and stops the spinner.
                remark = dataRowView.Row.ItemArray[1].ToString();
                zyt = dataRowView.Row.ItemArray[0].ToString();
                if (zyt == "生成酒店代码")
                {
                    // A failed service or database call is reported as the step that failed; the
                    // spinner stops and _isSendAgain is cleared however the thread ends.
                    _threadLoading = new Thread(() =>
                    {
                        try
                        {
                            GetHotelCodeMothod();
                        }
                        catch (Exception ex)
                        {
                            _log.Error(ex.Message);
                            Dispatcher.BeginInvoke(new Action(() =>
                            {
                                LbStatus.Content = _contentTilp + "失败";
                                LbStatus.Visibility = Visibility.Visible;
                            }));
                        }
                        _isSendAgain = false;
                        Dispatcher.BeginInvoke(new Action(() => busy.StopDecorator()));
                    });
                    // Set before Start, so GetHotelCodeMothod sees it as true and posts its result
                    // to the UI; the thread clears it when done.
                    _isSendAgain = true;
                }
                else
                {
                    _threadLoading = new Thread(SendAgain);
                }
                _threadLoading.Start();
            }
            catch (Exception ex)
            {
                _log.Error(ex.Message);
                busy.StopDecorator();
            }
            
        }
        /// <summary>
        /// 再次发送
        /// </summary>
        private void SendAgain()
        {
            string msg = "";
            // dbOperation.SendAgain gets the rows for the remark and tab chosen last in
            // ButtonBase_OnClick; AgainSend_OnClick sets only mark, so it reuses the last remark,
            // which is null until a row has been chosen.
            DataTable data = dbOperation.SendAgain(remark,mark);
            var succCount = 0; var failtCount = 0;
            if (data == null)
            {
                MessageBox.Show("未获取到数据！");
                dbOperation.isRunUpload = false;
                Dispatcher.BeginInvoke(new Action(() => busy.StopDecorator()));
            }
            else
            {
                try
                {
                    // An exception stops the loop, so later rows are neither sent nor counted in
                    // the summary.
                    for (int i = 0; i < data.Rows.Count; i++)
                    {

                        int id = Convert.ToInt32(data.Rows[i]["id"]);
                        string s_xml = data.Rows[i]["s_xml"].ToString();
                        // The row's yt and zyt stay in locals, so the remark filter is not changed.
                        string yt = data.Rows[i]["yt"].ToString();
                        string zyt = data.Rows[i]["zyt"].ToString();
                        //生成酒店代码
                        if (yt == "6" && zyt == "生成酒店代码")
                        {
                            GetHotelCodeMothod();
                        }
                        else
                        {
                            string result = qlySerivce.upload(s_xml);
                            dic = ResolveXml.ResoveResultXmlString(result);
                            // Same flag rule as the automatic upload: 1 on result "0", 2
                            // otherwise. Hotel-code rows are counted in neither total.
                            if (dic["result"] == "0")
                            {
                                dbOperation._command.CommandText = string.Format("update t_xml_updown set flag = 1 where id = {0}", id);
                                dbOperation._command.ExecuteNonQuery();
                                _log.Info(s_xml);
                                msg = dic["resMessage"];
                                _log.Info(msg);
                                succCount++;
                            }
                            else
                            {
                                dbOperation._command.CommandText = string.Format("update t_xml_updown set flag = 2 where id = {0}", id);
                                dbOperation._command.ExecuteNonQuery();
                                _log.Error(s_xml);
                                msg = dic["resMessage"];
                                _log.Error(msg);
                                failtCount++;
                            }
                        }



                    }
                   
                }
                catch (Exception ex)
                {
                    _log.Error(ex.Message);

                }
                // Cleared before the summary is posted, so other resends are allowed again even
                // while the grid refresh is still queued.
                dbOperation.isRunUpload = false;
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    busy.StopDecorator();
                    // Example: three rows with two successes gives a total of 3, success 2, failed
                    // 1.
                    LbStatus.Content = string.Format("该业务共上传{0}条数据,成功{1}条,失败{2}条", (succCount + failtCount), succCount, failtCount);
                    if (mark == 0)
                    {
                        xmlList.DataContext = dbOperation.GetAllXml();
                    }
                    else if (mark == 2)
                    {
                        xmlLista.DataContext = dbOperation.GetAllXmla();
                    }
                    LbStatus.Visibility = Visibility.Visible;
                }));
            }
        }


        //checkbox点击事件
        private void isLocal_OnClick(object sender, RoutedEventArgs e)
        {
            if (isLocalCb.IsChecked ==true )
            {
                //关闭之前的连接，先采用SocketLibrary组件连接之前的服务器
                if (!string.IsNullOrEmpty(dbOperation._qlyPortSer) && !string.IsNullOrEmpty(dbOperation._qlyPortSer))
                {

                    try
                    {
                        // Tells the server instance recorded in the settings to close before this
                        // machine takes the server role; a failed connection is only logged.
                        Connection connection = factory.StartClient(
                              IPAddress.Parse(dbOperation._qlyIpSer), Convert.ToInt32(dbOperation._qlyPortSer));
                        SocketFactory.SendMessage("close", connection);
                    }
                    catch (Exception ex)
                    {

                        _log.Error(ex.Message);
                    }
                    
                }
                // After the settings are updated, the app exits, so the constructor's server check
                // runs afresh on the next launch.
                dbOperation.UpdateSerAndPortForQLY();
                if (IsAutoRun.IsAuto(true) == false)
                {
                    System.Windows.MessageBox.Show("更新数据库成功,设置开机启动项失败，请手工设置QlyClients为开机启动");
                }
                System.Windows.MessageBox.Show(IsAutoRun.IsAuto(true)?"设置服务器成功,请重新登陆软件，软件即将退出！":"设置失败!,请联系软件供应商");
                // Environment.Exit ends the process at once, including the heartbeat and socket
                // threads.
                Environment.Exit(0);
            }
          
        }
        private void SocketCloseThread()
        {
        }

        //标签tabcontrol改变
        private void Selector_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Skipped during an upload so the grids are not reloaded through the shared command
            // mid-batch.
            if (dbOperation.isRunUpload)
            {
                return;
            }
            // SelectionChanged bubbles up from the DataGrids inside the tabs; the source-name
            // check reacts only to the TabControl named tab.
            if (((FrameworkElement)e.Source).Name == "tab")
            {
                //获取当前选项卡的Name属性
                TabItem selectedTab = tab.SelectedItem as TabItem;

                if (selectedTab.Name == "tabOne")
                {
                    //数据加载时相应方法
                    xmlList.DataContext = dbOperation.GetAllXml();
                    System.Console.WriteLine("取待发");
                }
                else if (selectedTab.Name == "tabTwo")
                {
                    //数据加载时相应方法
                    xmlLista.DataContext = dbOperation.GetAllXmla();
                    System.Console.WriteLine("取失败");
                }
                else if (selectedTab.Name== "tabThree")
                {
                    tabThree.DataContext = dbOperation.GetAllXmlread();
                    System.Console.WriteLine("取已发");
                }
                
            }
        }
        //最小化到状态栏
        private void MainWindow_OnStateChanged(object sender, EventArgs e)
        {
            if (this.WindowState == WindowState.Minimized)
            {
                // Hides the window to the tray; the icon file is loaded from the application
                // folder each time, and the previous icon is disposed.
                this.Hide();

                notifyIcon.BalloonTipText = "hello,千里眼服务器";
                notifyIcon.Text = "千里眼数据交换程序";
                Icon _icon = new System.Drawing.Icon(
                    AppDomain.CurrentDomain.SetupInformation.ApplicationBase + "qly.ico");
                Icon _oldIcon = notifyIcon.Icon;
                notifyIcon.Icon = _icon;
                _oldIcon?.Dispose();
                notifyIcon.Visible = true;
                // Adds the handler again on every minimise, so the double-click handler list grows
                // with each minimise.
                notifyIcon.MouseDoubleClick += OnNotifyIconDoubleClick;
                notifyIcon.ShowBalloonTip(1000);
            }
        }
        //双击右下角小图标时处理事件
        private void OnNotifyIconDoubleClick(object sender, EventArgs e)
        {
            this.Show();
            this.WindowState = WindowState.Normal;
        }

        private void MainWindow_OnClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (System.Windows.MessageBox.Show("确定退出服务程序吗？，退出后将无法同步数据到千里眼服务器！", "提示", System.Windows.MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {
                e.Cancel = false;
                // Exit ends the process at once, so the heartbeat loop and socket threads do not
                // keep it alive.
                Environment.Exit(0);

            }
            else
            {
                e.Cancel = true;
            }
        }

        private void MainWindow_OnPreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Any left click in the window hides the last status message.
            LbStatus.Visibility = Visibility.Hidden;
        }

        private void UIElement_OnKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {

            if (e.Key == Key.F12)
            {
                System.Windows.MessageBox.Show("test");
            }


           
        }

        private void ConDb_OnClick(object sender, RoutedEventArgs e)
        {
            
            

                DBstatus.Content = "连接中.....";
                // Reconnects but does not set ConnectDbStatas here, so the label keeps
                // "connecting" until something else changes that property.
                dbOperation.CloseDateBase();
                dbOperation.ConncetDateBase();


        }

        private void AgainSend_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Marked before the thread starts so tab changes and the other resend button back
                // off at once; SendAgain clears it at the end.
                dbOperation.isRunUpload = true;
                busy.StartDecorator();
                mark = tab.SelectedIndex == 0 ? 0 : 2;
                // mark picks the source tab, while remark keeps whatever the last
                // ButtonBase_OnClick set.
                _threadLoading = new Thread(SendAgain);
                _threadLoading.Start();
            }
            catch (Exception ex)
            {
                _log.Error(ex.Message);
            }
        }
    }
}
