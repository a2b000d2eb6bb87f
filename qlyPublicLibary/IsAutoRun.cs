using System;
using System.Reflection;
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
                using (RegistryKey run = Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run"))
                {
                    if (isAuto)
                    {
                        run.SetValue("QlyClients", Assembly.GetEntryAssembly().Location);
                    }
                    else
                    {
                        run.DeleteValue("QlyClients", false);
                    }
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
