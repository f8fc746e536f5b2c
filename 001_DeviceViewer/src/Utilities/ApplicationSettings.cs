/*
 * Stores the last used serial port name and speed as string values under a per-user registry key,
 * creating the key when it is missing. Reads return an empty string for an absent value, and the
 * speed methods turn that empty string into null and back.
 */
using DeviceViewer.Expansion;
using DeviceViewer.Models;
using System;
using Microsoft.Win32;

namespace DeviceViewer.Utilities
{
    public static class ApplicationSettings
    {
        private const string SETTINGS_KEY_PATH = @"Software\DeviceViewer";
        private const string KEY_LAST_COM = @"LastComPort";
        private const string KEY_LAST_SPEED_COM = "LastSpeedCom";

        /// <summary>
        /// Opens the key read-only, creating it if absent, and returns the named value as text, or
        /// an empty string when the value does not exist.
        /// </summary>
        private static string GetValueKey(string nameKey)
        {
            var userReg = Registry.CurrentUser;
            var setting = userReg.OpenSubKey(SETTINGS_KEY_PATH);
            
            if (setting == null)
            {
                setting = userReg.CreateSubKey(SETTINGS_KEY_PATH);
            }

            var result = setting.GetValue(nameKey, string.Empty).ToString();

            setting.Close();

            return result;
        }

        /// <summary>
        /// Opens the key writable, creating it if needed, and writes the value as a registry
        /// string.
        /// </summary>
        private static void SetValueKey(string nameKey, string value)
        {
            var userReg = Registry.CurrentUser;
            var setting = userReg.OpenSubKey(SETTINGS_KEY_PATH, true);

            if (setting == null)
            {
                setting = userReg.CreateSubKey(SETTINGS_KEY_PATH, true);
            }

            setting.SetValue(nameKey, value, RegistryValueKind.String);
        }

        public static void SetLastComPort(string value) => SetValueKey(KEY_LAST_COM, value);

        public static string GetLastComPort() => GetValueKey(KEY_LAST_COM);

        public static void SetSpeedComPort(int? speed)
        {
            string value;

            // A null speed is stored as an empty string, which GetSpeedComPort reads back as null.
            if (speed == null)
            {
                value = string.Empty;
            }
            else
            {
                value = speed.ToString();
            }

            SetValueKey(KEY_LAST_SPEED_COM, value);
        }

        public static int? GetSpeedComPort()
        {
            var value = GetValueKey(KEY_LAST_SPEED_COM);
            if (string.IsNullOrEmpty(value))
            {
                return null;
            }

            // Text that does not parse leaves speed at 0, so the method returns 0 rather than
            // null; for example a stored "abc" gives 0.
            int.TryParse(value, out int speed);

            return speed;
        }
    }
}
