using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using log4net;
using log4net.Appender;
using Microsoft.Win32;
using qlyPublicLibary;
using Xunit;

namespace tests
{
    public class ProgramTests
    {
        //The program registered to start with Windows, and taken off again.
        [Fact]
        public void AutoRunAddsAndRemovesTheRunValue()
        {
            Assert.True(IsAutoRun.IsAuto(true));
            using (RegistryKey run = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run"))
            {
                Assert.True(System.IO.File.Exists((string)run.GetValue("QlyClients")));
            }
            Assert.True(IsAutoRun.IsAuto(false));
            using (RegistryKey run = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run"))
            {
                Assert.Null(run.GetValue("QlyClients"));
            }
        }

        //The tray icon, loaded as MainWindow loads it.
        [Fact]
        public void TrayIconLoadsFromTheProgramFolder()
        {
            Icon icon = new Icon(System.IO.Path.Combine(AppDomain.CurrentDomain.SetupInformation.ApplicationBase, "qly.ico"));
            Assert.Equal(16, icon.Width);
        }

        //One line at each level through the logger AllLog configured from the config file.
        [Fact]
        public void TestLogWritesEachLevel()
        {
            log4net.Config.XmlConfigurator.Configure();
            MemoryAppender memory = (MemoryAppender)LogManager.GetRepository(Assembly.GetExecutingAssembly()).GetAppenders().Single();
            memory.Clear();
            ResolveXml.TestLog();
            Assert.Equal(new[] { "DEBUG", "INFO", "WARN", "ERROR", "FATAL" }, memory.GetEvents().Select(e => e.Level.Name));
        }
    }
}
