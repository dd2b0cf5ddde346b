/*
 * Records the installed version under a fixed per-user registry key; UpdateService calls it after
 * all files are copied.
 */
using Microsoft.Win32;
using System;

namespace AppUpdater
{
    public static class RegistryHelper
    {
        /// <summary>
        /// Reports failure with false instead of throwing: a blank version, a null key, or any
        /// exception while opening or writing is logged first. CreateSubKey opens the key, or
        /// creates it if absent.
        /// </summary>
        public static bool UpdateVersion(string newVersion)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(newVersion))
                {
                    Logger.Warn("Version không hợp lệ.");
                    return false;
                }

                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\SYVILIO\PM360Pro"))
                {
                    if (key == null)
                    {
                        Logger.Error("Không mở được registry key HKCU\\Software\\SYVILIO\\PM360Pro", null);
                        return false;
                    }

                    key.SetValue("Version", newVersion, RegistryValueKind.String);
                    Logger.Info("Đã cập nhật Version trong Registry = " + newVersion);
                    return true;
                }
            }
            catch (Exception ex)
            {
                Logger.Error("Lỗi khi cập nhật version vào Registry.", ex);
                return false;
            }
        }
    }
}
