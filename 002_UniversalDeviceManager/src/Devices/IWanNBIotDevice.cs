/*
 * Extends the iWAN RS register map with NB-IoT modem settings: network access, radio timers and
 * MQTT broker parameters. LoadMap first runs the inherited map so the RS current and archive
 * variables exist, then creates one variable per setting, each bound to a fixed register number
 * and tagged with a name key. Where set, reads use function code 10 and writes use code 11.
 * Numeric settings use the inherited InitOptions byte order, while strings pick HEX or ASCII
 * encoding. None of the new variables is put into a group here, so they are reached only through
 * these fields.
 */
using System;
using UniversalDeviceManager.Groups;
using UniversalDeviceManager.Variables;

namespace UniversalDeviceManager.Devices
{
    /// <summary>
    /// Модем iWAN RS
    /// </summary>
    [Serializable]
    public class IWanNBIotDevice : IWanRSDevice
    {
        /// <summary>
        /// Сервисный пароль [HEX*]
        /// </summary>
        public SlaveVarString R_PasswordIot;

        /// <summary>
        /// Точка подключения [ASCII]
        /// </summary>
        public SlaveVarString R_APNConnection;

        /// <summary>
        /// Частотные диапазоны [UINT]
        /// </summary>
        public SlaveVarUInt32 R_Range;

        /// <summary>
        /// Период передачи сообщений [UINT]
        /// </summary>
        public SlaveVarUInt32 R_MessageTransmissionPeriod;

        /// <summary>
        /// IMSI 
        /// </summary>
        public SlaveVarUInt64 R_IMSI;

        /// <summary>
        /// T3412
        /// </summary>
        public SlaveVarUInt32 R_T3412;

        /// <summary>
        /// T3324
        /// </summary>
        public SlaveVarUInt32 R_T3324;

        /// <summary>
        /// Тип подключения к сети [UINT]
        /// </summary>
        public SlaveVarUInt32 R_ConnectionType;

        /// <summary>
        /// Сетевой адрес [ASCII]
        /// </summary>
        public SlaveVarString R_MqttAddress;

        /// <summary>
        /// Сетевой порт [UINT]
        /// </summary>
        public SlaveVarUInt16 R_MqttPort;

        /// <summary>
        /// Логин [ASCII]
        /// </summary>
        public SlaveVarString R_MqttLogin;

        /// <summary>
        /// Пароль [ASCII]
        /// </summary>
        public SlaveVarString R_MqttPassword;

        /// <summary>
        /// Топик для публикации [ASCII]
        /// </summary>
        public SlaveVarString R_MqttPublishTopic;

        /// <summary>
        /// Топик для подписки [ASCII]
        /// </summary>
        public SlaveVarString R_MqttSubscribeTopic;

        protected override void LoadMap()
        {
            // The base map has to be built first because the RS variables and groups it sets up
            // are kept; this override only adds fields after it.
            base.LoadMap();

            // The service password is encoded as HEX rather than ASCII and is given only a write
            // function code, so this setup assigns it no read code of its own.
            R_PasswordIot = new SlaveVarString(383, SlaveVarString.ValueTypes.HEX, "Сервисный пароль") {NameKey = VariableIdentification.VariableName.SERVICE_PASSWORD, FunctionCodeWrite = 11};
            R_APNConnection = new SlaveVarString(372, SlaveVarString.ValueTypes.ASCII, "APN подключения") {NameKey = VariableIdentification.VariableName.APN_CONNECTION, FunctionCodeRead = 10, FunctionCodeWrite = 11};
            R_Range = new SlaveVarUInt32(367, InitOptions, "Частотные диапазоны") {NameKey = VariableIdentification.VariableName.RANGE, FunctionCodeRead = 10, FunctionCodeWrite = 11};
            R_MessageTransmissionPeriod = new SlaveVarUInt32(384, InitOptions, "Период передачи сообщений") {NameKey = VariableIdentification.VariableName.MESSAGE_TRANSMISSION_PERIOD, FunctionCodeRead = 10, FunctionCodeWrite = 11};
            // IMSI is a 64-bit unsigned value at register 380 with only a read code, so it is
            // configured as read-only.
            R_IMSI = new SlaveVarUInt64(380, InitOptions, "IMSI") {NameKey = VariableIdentification.VariableName.IMSI, FunctionCodeRead = 10};
            // T3412 and T3324 sit in adjacent registers 387 and 388, and both are read-write
            // 32-bit values.
            R_T3412 = new SlaveVarUInt32(387,InitOptions, "T3412") { NameKey = VariableIdentification.VariableName.T3412, FunctionCodeRead = 10, FunctionCodeWrite = 11 };
            R_T3324 = new SlaveVarUInt32(388, InitOptions, "T3324") {NameKey = VariableIdentification.VariableName.T3324, FunctionCodeRead = 10, FunctionCodeWrite = 11 };
            R_ConnectionType = new SlaveVarUInt32(370, InitOptions, "Тип подключения к сети") {NameKey = VariableIdentification.VariableName.CONNECTION_TYPE, FunctionCodeRead = 10, FunctionCodeWrite = 11};
            // The broker address, port, login and password occupy consecutive registers 373 to
            // 376, between the APN at 372 and IMSI at 380.
            R_MqttAddress = new SlaveVarString(373, SlaveVarString.ValueTypes.ASCII, "Сетевой адрес") {NameKey = VariableIdentification.VariableName.NETWORK_ADDRESS, FunctionCodeRead = 10, FunctionCodeWrite = 11};
            // The port is the only 16-bit variable in this map, so its value is limited to the
            // UInt16 range of 0 to 65535.
            R_MqttPort = new SlaveVarUInt16(374, InitOptions, "Сетевой порт") {NameKey = VariableIdentification.VariableName.NETWORK_PORT, FunctionCodeRead = 10, FunctionCodeWrite = 11};
            R_MqttLogin = new SlaveVarString(375, SlaveVarString.ValueTypes.ASCII, "Логин") {NameKey = VariableIdentification.VariableName.MQTT_LOGIN, FunctionCodeRead = 10, FunctionCodeWrite = 11};
            R_MqttPassword = new SlaveVarString(376, SlaveVarString.ValueTypes.ASCII, "Пароль") {NameKey = VariableIdentification.VariableName.MQTT_PASSWORD, FunctionCodeRead = 10, FunctionCodeWrite = 11};
            // The two topic strings use registers 398 and 399, apart from the other MQTT settings.
            R_MqttPublishTopic = new SlaveVarString(398, SlaveVarString.ValueTypes.ASCII, "Топик для публикации") {NameKey = VariableIdentification.VariableName.MQTT_PUBLISH_TOPIC, FunctionCodeRead = 10, FunctionCodeWrite = 11};
            R_MqttSubscribeTopic = new SlaveVarString(399, SlaveVarString.ValueTypes.ASCII, "Топик для подписки") {NameKey = VariableIdentification.VariableName.MQTT_SUBSCRIBE_TOPIC,FunctionCodeRead = 10, FunctionCodeWrite = 11};
        }
    }
}
