using System.ComponentModel;

namespace DeviceViewer.Controls.WiredParameters
{
    /// <summary>
    /// Sets whether an alarm input is at rest open (0) or closed (1).
    /// </summary>
    public enum AlarmInNormalLevel
    {
        /// <summary>
        /// Нормально разомкнутый
        /// </summary>
        [Description("Нормально разомкнутый")]
        NORMALY_OPEN = 0,
        /// <summary>
        /// Нормально замкнутый
        /// </summary>
        [Description("Нормально замкнутый")]
        NORMALY_CLOSE = 1
    }
}
