/*
 * Turns launch at login on or off for the running program through the QlyClients value under the
 * current user's Run key, logging and returning false if the registry call fails.
 */
using System;
using System.Diagnostics;
using log4net;
using Microsoft.Win32;

namespace qlyPublicLibary
{
    /// <summary>
    /// 开机启动项: HKCU\Software\Microsoft\Windows\CurrentVersion\Run 下的 QlyClients
    /// </summary>
    public static class IsAutoRun
    {
        public static bool IsAuto(bool isAuto)
        {
            try
            {
                // Opens the key for writing, creating it if absent.
                using (RegistryKey run = Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run"))
                {
                    if (isAuto)
                    {
                        run.SetValue("QlyClients", Process.GetCurrentProcess().MainModule.FileName);
                    }
                    else
                    {
                        // Passing false makes a missing value no error, so turning launch off
                        // twice still returns true.
                        run.DeleteValue("QlyClients", false);
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                LogManager.GetLogger("AllLog").Error(ex.Message);
                return false;
            }
        }
    }
}
