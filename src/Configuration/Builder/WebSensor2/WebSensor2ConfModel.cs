/*
 * Holds the WebSensor-2 settings as plain get/set properties, grouped by the sections of
 * WebS2ConfSection, with the eight channels as an array of the nested Channel class. Nothing here
 * validates, allocates or converts: byte fields keep raw device codes, and arrays, strings and
 * Channels stay null until assigned. WebS2ConfMemHelper places the sections in a 0x1100-byte
 * image. Only the general, LAN, channel and communication sections fall inside the first 0xF00
 * bytes that make up a remote configuration.
 */
using System.Diagnostics.CodeAnalysis;

namespace Melvitia.Configuration.Builder.WebSensor2
{
    /// <summary>
    /// WebSensor-2 configuration: the values of the configuration memory, section by section, as
    /// <see cref="WebSensor2ConfBuilder"/> encodes and decodes them.
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1709", Justification = "Names follow the device memory map.")]
    public class WebSensor2ConfModel
    {
        #region Nested types

        /// <summary>
        /// One of the 8 channels (WEBS2_CHANN section).
        /// </summary>
        public class Channel
        {
            /// <summary>
            /// Channel pages follow one another from 0x300, so
            /// GetPageSwAddresses(WebS2ConfSection.WEBS2_CHANN) yields 0x300, 0x400, up to 0x300 +
            /// 7 × 0x100 = 0xA00, one page for each of the 8 channels.
            /// </summary>
            public byte Act { get; set; }
            public byte Dec { get; set; }
            public byte Al1Mode { get; set; }
            public byte Al2Mode { get; set; }
            /// <summary>
            /// Al_IDelay and Al_IIDelay are 16-bit, so each tops out at 65535.
            /// </summary>
            public ushort Al_IDelay { get; set; }
            public ushort Al_IIDelay { get; set; }
            public float CableR { get; set; }
            public byte CableL { get; set; }
            public byte CableS { get; set; }
            public byte Probe { get; set; }
            public string Desc { get; set; }
            public float A0 { get; set; }
            public float B0 { get; set; }
            public float A1 { get; set; }
            public float B1 { get; set; }
            public float Al_IValue { get; set; }
            public float Al_IHyst { get; set; }
            public float Al_IIValue { get; set; }
            public float Al_IIHyst { get; set; }
            public string Unit { get; set; }
            public string BinaryINH { get; set; }
            public string BinaryINL { get; set; }
            public byte BinMode { get; set; }
            public byte CalcMode { get; set; }
            public byte CalcChXY { get; set; }
            public float CalcA { get; set; }
            public float CalcB { get; set; }
            public float CalcC { get; set; }
        }

        #endregion

        #region Factory section (WEBS2_AB)

        /// <summary>
        /// Factory section: one page at 0xF00, just past the 15 user-settings pages, so a remote
        /// configuration of REMOTE_CONF_DATA_LEN bytes does not carry it.
        /// </summary>
        public uint ProductID { get; set; }
        public byte Kind { get; set; }
        public byte CustID { get; set; }
        public byte HWDevice { get; set; }
        public byte HWPress { get; set; }
        public byte HWCO2 { get; set; }
        public byte HWIncl { get; set; }
        public byte CO2Mode { get; set; }
        public string Model { get; set; }
        public byte[] FirmwareInfo { get; set; }
        /// <summary>
        /// Any length is accepted here; a MAC address is six bytes.
        /// </summary>
        public byte[] MacAddress { get; set; }

        #endregion

        #region Calibration section (WEBS2_CAL)

        /// <summary>
        /// Calibration section: the single page at 0x1000, the last of the 0x1100-byte image, and
        /// also outside a remote configuration.
        /// </summary>
        public uint SerNum { get; set; }
        public uint BattChange { get; set; }
        public float[] Value1 { get; set; }
        public float[] Adc1 { get; set; }
        public float[] Value2 { get; set; }
        public float[] Adc2 { get; set; }
        public float[] CalK { get; set; }
        public float[] CalQ { get; set; }
        public uint CalibDate { get; set; }
        public uint CalibExp { get; set; }
        public byte CalibInt { get; set; }

        #endregion

        #region General section (WEBS2_GENERAL)

        /// <summary>
        /// General section: page 0x000. GetSwAddr adds a field's in-section address to the section
        /// start, so in-section address 0x10 maps to 0x010 here, while in the LAN section it maps
        /// to 0x110.
        /// </summary>
        public byte DevMode1 { get; set; }
        public byte DevMode2 { get; set; }
        public byte RecInt { get; set; }
        public byte UPress { get; set; }
        public byte MemLim { get; set; }
        public byte SysAlarms { get; set; }
        public ushort SysAlDelay { get; set; }
        public float APress { get; set; }
        public float CorPress { get; set; }
        public string DescDev { get; set; }
        public byte RHCalc { get; set; }
        public byte TimeZone { get; set; }
        public byte TimeRez { get; set; }
        public byte Lang { get; set; }
        public byte Backlight { get; set; }
        public byte PWRLoad { get; set; }
        /// <summary>
        /// Identifiers from WebSensor2ConfIdBuilder.CreateConfId are 16 characters: a two-letter
        /// prefix, twelve digits of UTC time and two hexadecimal digits.
        /// </summary>
        public string ConfID { get; set; }

        #endregion

        #region LAN section (WEBS2_LAN)

        /// <summary>
        /// LAN section: two pages, 0x100 to 0x2FF.
        /// </summary>
        public byte DNSPriority { get; set; }
        public byte IPv4Mode { get; set; }
        public byte IPv6Mode { get; set; }
        public byte IPv6Prefix { get; set; }
        /// <summary>
        /// Address properties take byte arrays of any length; by the IP standards an IPv4 address
        /// is 4 bytes and an IPv6 address 16.
        /// </summary>
        public byte[] IPv4DevAddr { get; set; }
        public byte[] IPv4Gateway { get; set; }
        public byte[] IPv4NetMask { get; set; }
        public byte[] IPv4DNS1 { get; set; }
        public byte[] IPv4DNS2 { get; set; }
        public byte[] IPv6DevAddr { get; set; }
        public byte[] IPv6RouterAddr { get; set; }
        public byte[] IPv6DNS1 { get; set; }
        public byte[] IPv6DNS2 { get; set; }
        public byte[] IPv6BackupDNS { get; set; }
        public string HostName { get; set; }

        #endregion

        #region Communication section (WEBS2_COMM)

        /// <summary>
        /// Communication section: four pages, 0xB00 to 0xEFF. It ends where WEBS2_VALUES ends,
        /// since that runs 15 pages from 0x000 to 0xF00.
        /// </summary>
        public byte WWWEnable { get; set; }
        public ushort TunnelPort { get; set; }
        public byte ModBusMode { get; set; }
        public ushort ModbusPort { get; set; }
        public byte SNMPMode { get; set; }
        public byte SnmpV3AuthMode { get; set; }
        public byte SnmpV3PrivMode { get; set; }
        public byte SyslogEnable { get; set; }
        public ushort SyslogPort { get; set; }
        public string SNMPSysLocation { get; set; }
        public string SNMPReadComm { get; set; }
        public string SnmpV3User { get; set; }
        public string SnmpV3AuthPassword { get; set; }
        public string SnmpV3PrivPassword { get; set; }
        public string SyslogAddr { get; set; }
        public string EmailSMTPAddr { get; set; }
        public string EmailFrom { get; set; }
        public string EmailUserName { get; set; }
        public string EmailPassword { get; set; }
        public byte[] EmailAlarmBits { get; set; }
        public byte EmailMemory { get; set; }
        public byte EmailSystem { get; set; }
        public byte EmailKeepAliveRep { get; set; }
        public byte EmailEnable { get; set; }
        public ushort EmailSMTPPort { get; set; }
        public ushort EmailAlarmRepInt { get; set; }
        public ushort EmailKeepAliveRepInt { get; set; }
        public string EmailTo1 { get; set; }
        public string EmailTo2 { get; set; }
        public string EmailTo3 { get; set; }
        public string EmailTo4 { get; set; }
        public byte CloudMode { get; set; }
        public byte CloudFlags { get; set; }
        public ushort MelvitiaInterval { get; set; }
        public ushort UsrInterval { get; set; }
        public string MelvitiaURL { get; set; }
        public string UsrURL { get; set; }

        #endregion

        #region Channel section (WEBS2_CHANN)

        /// <summary>
        /// The 8 channels.
        /// </summary>
        public Channel[] Channels { get; set; }

        #endregion
    }
}
