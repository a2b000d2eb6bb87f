/*
 * Configures log4net from the application config, then at startup allows only one running instance
 * by taking a named mutex.
 */
using System.Windows;
using System.Threading;
using System;

namespace qlyClients
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    partial class App {

        Mutex mutex;

        public App()
        {
            log4net.Config.XmlConfigurator.Configure();
            this.Startup += new StartupEventHandler(App_Startup);
        }

        private void App_Startup(object sender, StartupEventArgs e)
        {
            bool ret;
            // ret is true only when this call created the mutex; false means another process
            // already holds the name, so this one shows a warning and exits.
            mutex = new Mutex(true, "QlyClient", out ret);
            if (!ret){
                MessageBox.Show("勿重复打开软件", "", MessageBoxButton.OK, MessageBoxImage.Hand);
                Environment.Exit(0);
            }
        }
        
    }
}
