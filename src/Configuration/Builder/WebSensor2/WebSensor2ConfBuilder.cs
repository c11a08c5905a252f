/*
 * Converts between a flat WebSensor2 configuration memory image and a WebSensor2ConfModel. Every
 * field is placed by a section-relative offset constant, which local helpers turn into a segment
 * index through WebS2ConfMemHelper.GetSwAddr. Multi-byte integers are little-endian, serial and
 * product IDs are packed BCD, and strings are zero-padded UTF-8. Decoding is static. Encoding
 * writes into the caller's existing buffer, can leave the factory and calibration sections
 * untouched, stamps a generated configuration ID, and finally recomputes a CRC on every page of
 * the values section. The RemoteConf variants stage a shorter remote image in a zeroed full-size
 * buffer so the same decode and encode code serves both.
 */
using Melvitia.Configuration.Builder.WebSensor2;
using Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols.WebSensor2Protocol;
using System;
using System.Linq;
using System.Text;

namespace Melvitia.Configuration.Builder.WebSensor2
{
    /// <summary>
    /// Holds only the two encoding options set in the constructor; all layout knowledge is in the
    /// constants and the static helpers below.
    /// </summary>
    public class WebSensor2ConfBuilder
    {
        /// <summary>
        /// Passed to WebSensor2ConfIdBuilder.CreateConfId on every encode, so it decides the ConfID
        /// string written into the general section, whatever model.ConfID holds.
        /// </summary>
        WebSensor2ConfIdBuilder.WhoEncoded _whoEncoded;
        /// <summary>
        /// When true, EncodeInternal skips the whole factory (WEBS2_AB) and calibration (WEBS2_CAL)
        /// sections, so the destination keeps whatever bytes those sections already had.
        /// </summary>
        bool _encodePreservesFactoryCalibAdmin;

        #region OFFSETS
        /// <summary>
        /// Factory-section offsets. ProductID is 4 BCD bytes (0..3), followed by single bytes at
        /// 4..10; Model is a 16-byte string at 16..31; FWINFO and MAC are 6-byte blocks at 32 and
        /// 48.
        /// </summary>
        const int FCT_OFFSET_PRODUCTID = 0;
        const int FCT_OFFSET_KIND = 4;
        const int FCT_OFFSET_CUSTID = 5;
        const int FCT_OFFSET_HWDEVICE = 6;
        const int FCT_OFFSET_HWPRESS = 7;
        const int FCT_OFFSET_HWCO2 = 8;
        const int FCT_OFFSET_HWINCL = 9;
        const int FCT_OFFSET_CO2MODE = 10;
        const int FCT_OFFSET_MODEL = 16;
        const int FCT_OFFSET_FWINFO = 32;
        const int FCT_OFFSET_MAC = 48;

        /// <summary>
        /// Calibration-section offsets. SerNum is 4 BCD bytes and BattChange a little-endian uint32
        /// at 4.
        /// </summary>
        const int CAL_OFFSET_SERNUM = 0;
        const int CAL_OFFSET_BATTCHANGE = 4;
        /// <summary>
        /// Per-channel calibration blocks: 16 bytes each holding four floats (Value1, Adc1, Value2,
        /// Adc2). Channel 7 starts at 48 + 7*16 = 160 and ends at 176, exactly where the K/Q table
        /// begins.
        /// </summary>
        const int CAL_OFFSET_CH0 = 48;
        const int CAL_CH_STRIDE = 16;
        /// <summary>
        /// K/Q table: four 16-byte blocks, each holding K and Q for two channels. It ends at 176 +
        /// 4*16 = 240, where CALIB_DATE starts.
        /// </summary>
        const int CAL_OFFSET_CAL_KQ = 176;
        const int CAL_KQ_STRIDE = 16;
        const int CAL_OFFSET_CALIB_DATE = 240;
        const int CAL_OFFSET_CALIB_EXP = 244;
        const int CAL_OFFSET_CALIB_INT = 248;

        /// <summary>
        /// General-section offsets. Single bytes sit at 0..5, a uint16 at 6 and floats at 8 and 12.
        /// DESCDEV spans 16..79, so RHCALC at 80 directly follows it; CONFID is 16 bytes at 96.
        /// </summary>
        const int GL_OFFSET_DEVMODE1 = 0;
        const int GL_OFFSET_DEVMODE2 = 1;
        const int GL_OFFSET_RECINT = 2;
        const int GL_OFFSET_UPRESS = 3;
        const int GL_OFFSET_MEMLIM = 4;
        const int GL_OFFSET_SYSALARMS = 5;
        const int GL_OFFSET_SYSALDELAY = 6; //2 bytes
        const int GL_OFFSET_APRESS = 8; //float, 4 bytes
        const int GL_OFFSET_CORPRESS = 12; //float, 4 bytes
        const int GL_OFFSET_DESCDEV = 16; //64 char str
        const int GL_OFFSET_RHCALC = 80;
        const int GL_OFFSET_TIMEZONE = 81;
        const int GL_OFFSET_TIMEREZ = 82;
        const int GL_OFFSET_LANG = 83;
        const int GL_OFFSET_BACKLIGHT = 84;
        const int GL_OFFSET_PWRLOAD = 85;
        const int GL_OFFSET_CONFID = 96; //16 char str

        /// <summary>
        /// LAN-section offsets. The first four entries are single mode bytes.
        /// </summary>
        const int LAN_PAGE1 = 0x100;
        const int LAN_OFFSET_DNSPRIORITY = 0;
        const int LAN_OFFSET_IPV4MODE = 1;
        const int LAN_OFFSET_IPV6MODE = 2;
        const int LAN_OFFSET_IPV6PREFIX = 3;
        /// <summary>
        /// IPv4 addresses are 4 raw bytes each, packed back to back from 16 to 35.
        /// </summary>
        const int LAN_OFFSET_IPV4DEVADDR = 16;
        const int LAN_OFFSET_IPV4GATEWAY = 20;
        const int LAN_OFFSET_IPV4NETMASK = 24;
        const int LAN_OFFSET_IPV4DNS1 = 28;
        const int LAN_OFFSET_IPV4DNS2 = 32;

        /// <summary>
        /// IPv6 addresses are 16 raw bytes each, packed from 48 to 127.
        /// </summary>
        const int LAN_OFFSET_IPV6DEVADDR = 48;
        const int LAN_OFFSET_IPV6ROUTERADDR = 64;
        const int LAN_OFFSET_IPV6DNS1 = 80;
        const int LAN_OFFSET_IPV6DNS2 = 96;
        const int LAN_OFFSET_IPV6BACKUPDNS = 112;

        const int LAN_OFFSET_HOSTNAME = 432; // 64 char str

        /// <summary>
        /// Fixed channel count. Decode always produces arrays of this length, and encode rejects a
        /// model whose Channels array differs.
        /// </summary>
        public const int CHANNELS_CNT = 8;

        /// <summary>
        /// Each channel owns a 256-byte block inside the channel section. Channel i's field X is at
        /// i*CH_STRIDE + X; for example, channel 3's ACT byte is at section offset 768.
        /// </summary>
        const int CH_STRIDE = 0x100;
        const int CH_OFFSET_ACT = 0;
        const int CH_OFFSET_DEC = 1;
        const int CH_OFFSET_AL1MODE = 2;
        const int CH_OFFSET_AL2MODE = 3;
        const int CH_OFFSET_AL_I_DELAY = 4; //uint16
        const int CH_OFFSET_AL_II_DELAY = 6; //uint16
        const int CH_OFFSET_CABLER = 8; //float 4 bytes
        const int CH_OFFSET_CABLEL = 12; //byte
        const int CH_OFFSET_CABLES = 13; //byte
        const int CH_OFFSET_PROBE = 14; //byte
        const int CH_OFFSET_DESC = 16; //char[32]

        const int CH_OFFSET_A0 = 48; //float 4 bytes
        const int CH_OFFSET_B0 = 52;
        const int CH_OFFSET_A1 = 56;
        const int CH_OFFSET_B1 = 60; //float 4 bytes

        const int CH_OFFSET_AL_I_VALUE = 64;//float 4 bytes
        const int CH_OFFSET_AL_I_HYST = 68;//float 4 bytes
        const int CH_OFFSET_AL_II_VALUE = 72;//float 4 bytes
        const int CH_OFFSET_AL_II_HYST = 76;//float 4 bytes

        const int CH_OFFSET_UNIT = 80; //char [16]

        const int CH_OFFSET_BIN_INH = 96; //char [32]
        const int CH_OFFSET_BIN_INL = 128; //char [32]
        const int CH_OFFSET_BINMODE = 160; //byte
        const int CH_OFFSET_CALCMODE = 161; //byte
        const int CH_OFFSET_CALCCHXY = 162; //byte
        const int CH_OFFSET_CALCA = 164; //float
        const int CH_OFFSET_CALCB = 168; //float
        const int CH_OFFSET_CALCC = 172; //float

        /// <summary>
        /// Page bases inside the communication section. Offsets that add one of these belong to
        /// later pages: e-mail settings on 0x100, recipients on 0x200, cloud settings on 0x300.
        /// </summary>
        const int CP_PAGE1 = 0x100;
        const int CP_PAGE2 = 0x200; //smtp
        const int CP_PAGE3 = 0x300; //cloud

        const int CP_OFFSET_WWWENABLE = 0;
        const int CP_OFFSET_TUNNELPORT = 1; //uint16
        const int CP_OFFSET_MODBUSMODE = 3;
        const int CP_OFFSET_MODBUSPORT = 4; //uint16

        const int CP_OFFSET_SNMPMODE = 6;
        const int CP_OFFSET_SNMPV3AUTHMODE = 7;
        const int CP_OFFSET_SNMPV3PRIVMODE = 8;
        const int CP_OFFSET_SYSLOGENABLE = 9;
        const int CP_OFFSET_SYSLOGPORT = 10; //uint16

        const int CP_OFFSET_SNMPSYSLOCATION = 16; //string 32
        const int CP_OFFSET_SNMPREADCOMM = 48; //string 32
        const int CP_OFFSET_SNMPV3USER = 80; //string 32
        const int CP_OFFSET_SNMPV3AUTHPWD = 112; //string 32
        const int CP_OFFSET_SNMPV3PRIVPWD = 144; //string 32
        const int CP_OFFSET_SYSLOGADDR = 176; //string 64

        /// <summary>
        /// E-mail settings are packed on page 1: SMTP address and sender (64 bytes each), user name
        /// 128..175 and password 176..223 (48 each), then 16 alarm-bit bytes ending at 240, where
        /// the flag bytes start.
        /// </summary>
        const int CP_OFFSET_EMAIL_SMTPADDR = 0 + CP_PAGE1;
        const int CP_OFFSET_EMAIL_FROM = 64 + CP_PAGE1;
        const int CP_OFFSET_EMAIL_USERNAME = 128 + CP_PAGE1;
        const int CP_OFFSET_EMAIL_PASSWORD = 176 + CP_PAGE1;
        const int CP_OFFSET_EMAIL_ALARMBITS = 224 + CP_PAGE1;

        const int CP_OFFSET_EMAIL_MEMORY = 240 + CP_PAGE1;
        const int CP_OFFSET_EMAIL_SYSTEM = 241 + CP_PAGE1;
        const int CP_OFFSET_EMAIL_KEEPALIVE = 242 + CP_PAGE1;
        const int CP_OFFSET_EMAIL_ENABLE = 243 + CP_PAGE1;
        const int CP_OFFSET_EMAIL_SMTPPORT = 244 + CP_PAGE1; //uint16
        const int CP_OFFSET_EMAIL_ALARMREPINT = 246 + CP_PAGE1; //uint16
        const int CP_OFFSET_EMAIL_KEEPALIVEREPINT = 248 + CP_PAGE1; //uint16

        /// <summary>
        /// Four recipient slots of 56 bytes each on page 2, at 0, 56, 112 and 168.
        /// </summary>
        const int CP_OFFSET_EMAIL_TO1 = 0 + CP_PAGE2;
        const int CP_OFFSET_EMAIL_TO2 = 56 + CP_PAGE2;
        const int CP_OFFSET_EMAIL_TO3 = 112 + CP_PAGE2;
        const int CP_OFFSET_EMAIL_TO4 = 168 + CP_PAGE2;

        /// <summary>
        /// Cloud page: two mode bytes, two uint16 intervals at 2 and 4, then two 112-byte URL
        /// strings at 16 and 128.
        /// </summary>
        const int CP_OFFSET_CLOUDMODE = 0 + CP_PAGE3;
        const int CP_OFFSET_CLOUDFLAGS = 1 + CP_PAGE3;

        const int CP_OFFSET_COMETINTERVAL = 2 + CP_PAGE3;
        const int CP_OFFSET_USRINTERVAL = 4 + CP_PAGE3;

        const int CP_OFFSET_COMETURL = 16 + CP_PAGE3;
        const int CP_OFFSET_USRURL = 128 + CP_PAGE3;
        #endregion 

        /// <summary>
        /// Both options only affect encoding. The defaults keep factory and calibration data as
        /// found in the destination.
        /// </summary>
        public WebSensor2ConfBuilder(WebSensor2ConfIdBuilder.WhoEncoded whoEncoded = WebSensor2ConfIdBuilder.WhoEncoded.MelvitiaVision, bool encodePreservesFactoryCalibAdmin = true)
        {
            _whoEncoded = whoEncoded;
            _encodePreservesFactoryCalibAdmin = encodePreservesFactoryCalibAdmin;
        }        

        /// <summary>
        /// Builds "confId;nConf" from a trimmed ID and a number, for example (" abc ", 3) gives
        /// "abc;3".
        /// </summary>
        public static string CreateConfIdent(string confId, int nConf)
        {
            // A ';' inside the ID is rejected so that ParseConfIdFromIdent, which splits on ';',
            // always gets exactly two parts back.
            if (string.IsNullOrWhiteSpace(confId) || confId.Contains(';'))
            {
                throw new ArgumentException("Invalid", nameof(confId));
            }

            return $"{confId.Trim()}{';'}{nConf}";
        }

        /// <summary>
        /// Inverse of CreateConfIdent: returns the text before the single ';' separator. The number
        /// part is not checked.
        /// </summary>
        public static string ParseConfIdFromIdent(string confIdent)
        {
            if (string.IsNullOrWhiteSpace(confIdent))
            {
                throw new ArgumentException("Invalid", nameof(confIdent));
            }

            // An identifier with no ';' or with more than one, such as "a;b;c", gives a split
            // length other than 2 and is rejected below.
            var splits = confIdent.Split(';');

            if (splits.Length != 2)
            {
                throw new ArgumentException("Invalid format of confIdent: " + confIdent, nameof(confIdent));
            }

            // Returned as stored, without trimming. CreateConfIdent has already trimmed it when it
            // built the identifier.
            return splits[0];
        }

        /// <summary>
        /// Decodes an image that holds only the first REMOTE_CONF_DATA_LEN bytes of the full
        /// layout. Any field lying beyond that length decodes from zero bytes.
        /// </summary>
        public static WebSensor2ConfModel DecodeRemoteConf(byte[] src, int offset = 0)
        {
            // The copy into the full-size buffer below would overrun if the remote length exceeded
            // the full length.
            if (WebS2ConfMemHelper.REMOTE_CONF_DATA_LEN > WebS2ConfMemHelper.SW_CONF_MEM_ADDRESS_LEN)
                throw new InvalidOperationException("REMOTE_CONF_DATA_LEN must be <= SW_CONF_MEM_ADDRESS_LEN.");
            if (src == null)
                throw new ArgumentNullException(nameof(src));
            // Requires at least REMOTE_CONF_DATA_LEN bytes from offset onward. Checking offset >
            // src.Length first keeps the subtraction meaningful.
            if (offset < 0 || offset > src.Length ||
                src.Length - offset < WebS2ConfMemHelper.REMOTE_CONF_DATA_LEN)
                throw new ArgumentOutOfRangeException(nameof(offset));

            // A freshly allocated array is zero-filled, so the part beyond the remote data reads
            // as zeros, empty strings and 0.0f floats. BCD fields there decode as 0, not as an
            // error.
            byte[] tmp = new byte[WebS2ConfMemHelper.SW_CONF_MEM_ADDRESS_LEN];
            // Only the remote prefix is copied; DecodeInternal still needs a segment of the full
            // SW_CONF_MEM_ADDRESS_LEN.
            Array.Copy(src, offset, tmp, 0, WebS2ConfMemHelper.REMOTE_CONF_DATA_LEN);
            var seg = new ArraySegment<byte>(tmp, 0, WebS2ConfMemHelper.SW_CONF_MEM_ADDRESS_LEN);
            return DecodeInternal(seg);
        }

        /// <summary>
        /// Decodes a full image in place from src starting at offset. DecodeInternal throws if
        /// fewer than SW_CONF_MEM_ADDRESS_LEN bytes remain.
        /// </summary>
        public static WebSensor2ConfModel Decode(byte[] src, int offset = 0)
        {
            if (src == null)
                throw new ArgumentNullException(nameof(src));
            if (offset < 0 || offset > src.Length)
                throw new ArgumentOutOfRangeException(nameof(offset));

            // The segment spans everything after offset; bytes past the layout length are ignored.
            var seg = new ArraySegment<byte>(src, offset, src.Length - offset);
            return DecodeInternal(seg);
        }

        /// <summary>
        /// Encodes into a buffer that holds only the remote prefix of the layout. The caller's
        /// existing bytes are read first, so any section the encoder skips keeps its old contents.
        /// </summary>
        public void EncodeRemoteConf(WebSensor2ConfModel model, byte[] dest, int offset = 0)
        {
            if (WebS2ConfMemHelper.REMOTE_CONF_DATA_LEN > WebS2ConfMemHelper.SW_CONF_MEM_ADDRESS_LEN)
                throw new InvalidOperationException("REMOTE_CONF_DATA_LEN must be <= SW_CONF_MEM_ADDRESS_LEN.");
            if (model == null)
                throw new ArgumentNullException(nameof(model));
            if (dest == null)
                throw new ArgumentNullException(nameof(dest));
            if (offset < 0 || offset > dest.Length ||
                dest.Length - offset < WebS2ConfMemHelper.REMOTE_CONF_DATA_LEN)
                throw new ArgumentOutOfRangeException(nameof(offset));

            // Staging buffer of full size, because EncodeInternal writes addresses up to
            // SW_CONF_MEM_ADDRESS_LEN.
            byte[] tmp = new byte[WebS2ConfMemHelper.SW_CONF_MEM_ADDRESS_LEN];
            // Seeding with dest's current bytes preserves the factory and calibration values when
            // _encodePreservesFactoryCalibAdmin is true; without this they would become zeros.
            Array.Copy(dest, offset, tmp, 0, WebS2ConfMemHelper.REMOTE_CONF_DATA_LEN);
            var seg = new ArraySegment<byte>(tmp, 0, WebS2ConfMemHelper.SW_CONF_MEM_ADDRESS_LEN);
            // Writes all fields and CRCs into the staging copy. The prefix is copied back only if
            // this succeeds, so a validation exception leaves dest unchanged.
            EncodeInternal(model, seg);
            // Only the remote prefix goes back to dest. Anything encoded beyond
            // REMOTE_CONF_DATA_LEN, including fields or CRC bytes there, is dropped.
            Array.Copy(tmp, 0, dest, offset, WebS2ConfMemHelper.REMOTE_CONF_DATA_LEN);
        }

        /// <summary>
        /// Encodes directly into dest from offset onward. Bytes the encoder does not touch, such as
        /// gaps between fields and any skipped sections, keep their previous values.
        /// </summary>
        public void Encode(WebSensor2ConfModel model, byte[] dest, int offset = 0)
        {
            var seg = new ArraySegment<byte>(dest, offset, dest.Length - offset);
            EncodeInternal(model, seg);
        }

        /// <summary>
        /// Reads every field at its fixed address into a new model. Strings stop at the first zero
        /// byte, and a BCD field holding a nibble above 9 throws FormatException.
        /// </summary>
        static WebSensor2ConfModel DecodeInternal(ArraySegment<byte> src)
        {
            // A default ArraySegment has a null Array; every helper below dereferences seg.Array.
            if (src.Array == null)
            {
                throw new ArgumentException("Source segment has null array.", nameof(src));
            }
            // The length check covers the highest address read. The helpers do no bounds checks of
            // their own.
            if (src.Count < WebS2ConfMemHelper.SW_CONF_MEM_ADDRESS_LEN)
            {
                throw new ArgumentException(
                    $"Source segment is too small. Need at least {WebS2ConfMemHelper.SW_CONF_MEM_ADDRESS_LEN} bytes, " +
                    $"but has {src.Count}.",
                    nameof(src));
            }

            var model = new WebSensor2ConfModel();

            // Four packed-BCD bytes give an 8-digit decimal number, at most 99,999,999.
            model.ProductID = BcdToUInt32(src, FctAddr(FCT_OFFSET_PRODUCTID), 4);
            model.Kind = Get(src, FctAddr(FCT_OFFSET_KIND));
            model.CustID = Get(src, FctAddr(FCT_OFFSET_CUSTID));
            model.HWDevice = Get(src, FctAddr(FCT_OFFSET_HWDEVICE));
            model.HWPress = Get(src, FctAddr(FCT_OFFSET_HWPRESS));
            model.HWCO2 = Get(src, FctAddr(FCT_OFFSET_HWCO2));
            model.HWIncl = Get(src, FctAddr(FCT_OFFSET_HWINCL));
            model.CO2Mode = Get(src, FctAddr(FCT_OFFSET_CO2MODE));
            // Model is read as a 16-byte field. FirmwareInfo and MacAddress that follow are copied
            // as raw byte arrays.
            model.Model = ReadNullTerminatedUtf8(src, FctAddr(FCT_OFFSET_MODEL), 16);
            model.FirmwareInfo = SliceToArray(src, FctAddr(FCT_OFFSET_FWINFO), 6);
            model.MacAddress = SliceToArray(src, FctAddr(FCT_OFFSET_MAC), 6);

            model.SerNum = BcdToUInt32(src, CalAddr(CAL_OFFSET_SERNUM), 4);
            model.BattChange = ReadUInt32(src, CalAddr(CAL_OFFSET_BATTCHANGE));
            // Arrays are always CHANNELS_CNT long, matching what EncodeInternal indexes.
            model.Value1 = new float[CHANNELS_CNT];
            model.Adc1 = new float[CHANNELS_CNT];
            model.Value2 = new float[CHANNELS_CNT];
            model.Adc2 = new float[CHANNELS_CNT];
            for (int i = 0; i < CHANNELS_CNT; i++)
            {
                // Channel i's calibration block starts at CAL_OFFSET_CH0 + 16*i; channel 2, for
                // example, is at section offset 80.
                int o = CalAddr(CAL_OFFSET_CH0 + i * CAL_CH_STRIDE);
                model.Value1[i] = ReadSingle(src, o + 0);
                model.Adc1[i] = ReadSingle(src, o + 4);
                model.Value2[i] = ReadSingle(src, o + 8);
                model.Adc2[i] = ReadSingle(src, o + 12);
            }
            //Cal KQ
            model.CalK = new float[CHANNELS_CNT];
            model.CalQ = new float[CHANNELS_CNT];
            // Four blocks cover eight channels, with two channels per 16-byte block. For i = 1 the
            // block is at 192, and it fills CalK/CalQ[2] from bytes 0 and 4 and CalK/CalQ[3] from
            // bytes 8 and 12.
            for (int i = 0; i < 4; i++)
            {
                int o = CalAddr(CAL_OFFSET_CAL_KQ + i * CAL_KQ_STRIDE);
                int j = i * 2;
                int k = j + 1;
                model.CalK[j] = ReadSingle(src, o + 0);
                model.CalQ[j] = ReadSingle(src, o + 4);
                model.CalK[k] = ReadSingle(src, o + 8);
                model.CalQ[k] = ReadSingle(src, o + 12);
            }
            model.CalibDate = ReadUInt32(src, CalAddr(CAL_OFFSET_CALIB_DATE));
            model.CalibExp = ReadUInt32(src, CalAddr(CAL_OFFSET_CALIB_EXP));
            model.CalibInt = Get(src, CalAddr(CAL_OFFSET_CALIB_INT));

            model.DevMode1 = Get(src, GlAddr(GL_OFFSET_DEVMODE1));
            model.DevMode2 = Get(src, GlAddr(GL_OFFSET_DEVMODE2));
            model.RecInt = Get(src, GlAddr(GL_OFFSET_RECINT));
            model.UPress = Get(src, GlAddr(GL_OFFSET_UPRESS));
            model.MemLim = Get(src, GlAddr(GL_OFFSET_MEMLIM));
            model.SysAlarms = Get(src, GlAddr(GL_OFFSET_SYSALARMS));
            model.SysAlDelay = ReadUInt16(src, GlAddr(GL_OFFSET_SYSALDELAY));
            model.APress = ReadSingle(src, GlAddr(GL_OFFSET_APRESS));
            model.CorPress = ReadSingle(src, GlAddr(GL_OFFSET_CORPRESS));
            model.DescDev = ReadNullTerminatedUtf8(src, GlAddr(GL_OFFSET_DESCDEV), 64);
            model.RHCalc = Get(src, GlAddr(GL_OFFSET_RHCALC));
            model.TimeZone = Get(src, GlAddr(GL_OFFSET_TIMEZONE));
            model.TimeRez = Get(src, GlAddr(GL_OFFSET_TIMEREZ));
            model.Lang = Get(src, GlAddr(GL_OFFSET_LANG));
            model.Backlight = Get(src, GlAddr(GL_OFFSET_BACKLIGHT));
            model.PWRLoad = Get(src, GlAddr(GL_OFFSET_PWRLOAD));
            // The stored ConfID is decoded as read. On encode this field is overwritten by a
            // generated ID, so a decode–encode round trip does not keep it.
            model.ConfID = ReadNullTerminatedUtf8(src, GlAddr(GL_OFFSET_CONFID), 16);

            model.DNSPriority = Get(src, LanAddr(LAN_OFFSET_DNSPRIORITY));
            model.IPv4Mode = Get(src, LanAddr(LAN_OFFSET_IPV4MODE));
            model.IPv6Mode = Get(src, LanAddr(LAN_OFFSET_IPV6MODE));
            model.IPv6Prefix = Get(src, LanAddr(LAN_OFFSET_IPV6PREFIX));
            model.IPv4DevAddr = SliceToArray(src, LanAddr(LAN_OFFSET_IPV4DEVADDR), 4);
            model.IPv4Gateway = SliceToArray(src, LanAddr(LAN_OFFSET_IPV4GATEWAY), 4);
            model.IPv4NetMask = SliceToArray(src, LanAddr(LAN_OFFSET_IPV4NETMASK), 4);
            model.IPv4DNS1 = SliceToArray(src, LanAddr(LAN_OFFSET_IPV4DNS1), 4);
            model.IPv4DNS2 = SliceToArray(src, LanAddr(LAN_OFFSET_IPV4DNS2), 4);

            model.IPv6DevAddr = SliceToArray(src, LanAddr(LAN_OFFSET_IPV6DEVADDR), 16);
            model.IPv6RouterAddr = SliceToArray(src, LanAddr(LAN_OFFSET_IPV6ROUTERADDR), 16);
            model.IPv6DNS1 = SliceToArray(src, LanAddr(LAN_OFFSET_IPV6DNS1), 16);
            model.IPv6DNS2 = SliceToArray(src, LanAddr(LAN_OFFSET_IPV6DNS2), 16);
            model.IPv6BackupDNS = SliceToArray(src, LanAddr(LAN_OFFSET_IPV6BACKUPDNS), 16);
            model.HostName = ReadNullTerminatedUtf8(src, LanAddr(LAN_OFFSET_HOSTNAME), 64);

            // Each channel is read from its own 256-byte block. The per-field offsets are added to
            // i*CH_STRIDE before section mapping.
            model.Channels = new WebSensor2ConfModel.Channel[CHANNELS_CNT];

            for (int i = 0; i < CHANNELS_CNT; i++)
            {
                int o = i * CH_STRIDE;
                var chan = new WebSensor2ConfModel.Channel()
                {
                    Act = Get(src, ChAddr(o + CH_OFFSET_ACT)),
                    Dec = Get(src, ChAddr(o + CH_OFFSET_DEC)),
                    Al1Mode = Get(src, ChAddr(o + CH_OFFSET_AL1MODE)),
                    Al2Mode = Get(src, ChAddr(o + CH_OFFSET_AL2MODE)),
                    Al_IDelay = ReadUInt16(src, ChAddr(o + CH_OFFSET_AL_I_DELAY)),
                    Al_IIDelay = ReadUInt16(src, ChAddr(o + CH_OFFSET_AL_II_DELAY)),
                    CableR = ReadSingle(src, ChAddr(o + CH_OFFSET_CABLER)),
                    CableL = Get(src, ChAddr(o + CH_OFFSET_CABLEL)),
                    CableS = Get(src, ChAddr(o + CH_OFFSET_CABLES)),
                    Probe = Get(src, ChAddr(o + CH_OFFSET_PROBE)),
                    Desc = ReadNullTerminatedUtf8(src, ChAddr(o + CH_OFFSET_DESC), 32),
                    A0 = ReadSingle(src, ChAddr(o + CH_OFFSET_A0)),
                    B0 = ReadSingle(src, ChAddr(o + CH_OFFSET_B0)),
                    A1 = ReadSingle(src, ChAddr(o + CH_OFFSET_A1)),
                    B1 = ReadSingle(src, ChAddr(o + CH_OFFSET_B1)),
                    Al_IValue = ReadSingle(src, ChAddr(o + CH_OFFSET_AL_I_VALUE)),
                    Al_IHyst = ReadSingle(src, ChAddr(o + CH_OFFSET_AL_I_HYST)),
                    Al_IIValue = ReadSingle(src, ChAddr(o + CH_OFFSET_AL_II_VALUE)),
                    Al_IIHyst = ReadSingle(src, ChAddr(o + CH_OFFSET_AL_II_HYST)),
                    Unit = ReadNullTerminatedUtf8(src, ChAddr(o + CH_OFFSET_UNIT), 16),
                    BinaryINH = ReadNullTerminatedUtf8(src, ChAddr(o + CH_OFFSET_BIN_INH), 32),
                    BinaryINL = ReadNullTerminatedUtf8(src, ChAddr(o + CH_OFFSET_BIN_INL), 32),
                    BinMode = Get(src, ChAddr(o + CH_OFFSET_BINMODE)),
                    CalcMode = Get(src, ChAddr(o + CH_OFFSET_CALCMODE)),
                    CalcChXY = Get(src, ChAddr(o + CH_OFFSET_CALCCHXY)),
                    CalcA = ReadSingle(src, ChAddr(o + CH_OFFSET_CALCA)),
                    CalcB = ReadSingle(src, ChAddr(o + CH_OFFSET_CALCB)),
                    CalcC = ReadSingle(src, ChAddr(o + CH_OFFSET_CALCC))
                };

                model.Channels[i] = chan;
            }

            // Communication page 0 holds WWW, Modbus, SNMP and syslog settings. The uint16 ports
            // sit at odd offsets 1 and 10, which is fine because ReadUInt16 reads byte by byte.
            model.WWWEnable = Get(src, CpAddr(CP_OFFSET_WWWENABLE));
            model.TunnelPort = ReadUInt16(src, CpAddr(CP_OFFSET_TUNNELPORT));
            model.ModBusMode = Get(src, CpAddr(CP_OFFSET_MODBUSMODE));
            model.ModbusPort = ReadUInt16(src, CpAddr(CP_OFFSET_MODBUSPORT));

            model.SNMPMode = Get(src, CpAddr(CP_OFFSET_SNMPMODE));
            model.SnmpV3AuthMode = Get(src, CpAddr(CP_OFFSET_SNMPV3AUTHMODE));
            model.SnmpV3PrivMode = Get(src, CpAddr(CP_OFFSET_SNMPV3PRIVMODE));
            model.SyslogEnable = Get(src, CpAddr(CP_OFFSET_SYSLOGENABLE));
            model.SyslogPort = ReadUInt16(src, CpAddr(CP_OFFSET_SYSLOGPORT));
            model.SNMPSysLocation = ReadNullTerminatedUtf8(src, CpAddr(CP_OFFSET_SNMPSYSLOCATION), 32);
            model.SNMPReadComm = ReadNullTerminatedUtf8(src, CpAddr(CP_OFFSET_SNMPREADCOMM), 32);
            model.SnmpV3User = ReadNullTerminatedUtf8(src, CpAddr(CP_OFFSET_SNMPV3USER), 32);
            model.SnmpV3AuthPassword = ReadNullTerminatedUtf8(src, CpAddr(CP_OFFSET_SNMPV3AUTHPWD), 32);
            model.SnmpV3PrivPassword = ReadNullTerminatedUtf8(src, CpAddr(CP_OFFSET_SNMPV3PRIVPWD), 32);
            model.SyslogAddr = ReadNullTerminatedUtf8(src, CpAddr(CP_OFFSET_SYSLOGADDR), 64);

            model.EmailSMTPAddr = ReadNullTerminatedUtf8(src, CpAddr(CP_OFFSET_EMAIL_SMTPADDR), 64);
            model.EmailFrom = ReadNullTerminatedUtf8(src, CpAddr(CP_OFFSET_EMAIL_FROM), 64);
            model.EmailUserName = ReadNullTerminatedUtf8(src, CpAddr(CP_OFFSET_EMAIL_USERNAME), 48);
            model.EmailPassword = ReadNullTerminatedUtf8(src, CpAddr(CP_OFFSET_EMAIL_PASSWORD), 48);
            // The alarm bits are kept as a raw 16-byte array, with no interpretation here.
            model.EmailAlarmBits = SliceToArray(src, CpAddr(CP_OFFSET_EMAIL_ALARMBITS), 16);
            model.EmailMemory = Get(src, CpAddr(CP_OFFSET_EMAIL_MEMORY));
            model.EmailSystem = Get(src, CpAddr(CP_OFFSET_EMAIL_SYSTEM));
            model.EmailKeepAliveRep = Get(src, CpAddr(CP_OFFSET_EMAIL_KEEPALIVE));
            model.EmailEnable = Get(src, CpAddr(CP_OFFSET_EMAIL_ENABLE));
            model.EmailSMTPPort = ReadUInt16(src, CpAddr(CP_OFFSET_EMAIL_SMTPPORT));
            model.EmailAlarmRepInt = ReadUInt16(src, CpAddr(CP_OFFSET_EMAIL_ALARMREPINT));
            model.EmailKeepAliveRepInt = ReadUInt16(src, CpAddr(CP_OFFSET_EMAIL_KEEPALIVEREPINT));
            model.EmailTo1 = ReadNullTerminatedUtf8(src, CpAddr(CP_OFFSET_EMAIL_TO1), 56);
            model.EmailTo2 = ReadNullTerminatedUtf8(src, CpAddr(CP_OFFSET_EMAIL_TO2), 56);
            model.EmailTo3 = ReadNullTerminatedUtf8(src, CpAddr(CP_OFFSET_EMAIL_TO3), 56);
            model.EmailTo4 = ReadNullTerminatedUtf8(src, CpAddr(CP_OFFSET_EMAIL_TO4), 56);

            model.CloudMode = Get(src, CpAddr(CP_OFFSET_CLOUDMODE));
            model.CloudFlags = Get(src, CpAddr(CP_OFFSET_CLOUDFLAGS));
            // The cloud-page fields use offsets that already include CP_PAGE3.
            model.MelvitiaInterval = ReadUInt16(src, CpAddr(CP_OFFSET_COMETINTERVAL));
            model.UsrInterval = ReadUInt16(src, CpAddr(CP_OFFSET_USRINTERVAL));
            model.MelvitiaURL = ReadNullTerminatedUtf8(src, CpAddr(CP_OFFSET_COMETURL), 112);
            model.UsrURL = ReadNullTerminatedUtf8(src, CpAddr(CP_OFFSET_USRURL), 112);

            return model;

            // Local mappers from a section-relative offset to the segment index used by the
            // helpers. The same set is repeated inside EncodeInternal, so both directions resolve
            // addresses identically.
            int FctAddr(int secAddr) => WebS2ConfMemHelper.GetSwAddr(WebS2ConfSection.WEBS2_AB, secAddr);
            int CalAddr(int secAddr) => WebS2ConfMemHelper.GetSwAddr(WebS2ConfSection.WEBS2_CAL, secAddr);
            int GlAddr(int secAddr) => WebS2ConfMemHelper.GetSwAddr(WebS2ConfSection.WEBS2_GENERAL, secAddr);
            int LanAddr(int secAddr) => WebS2ConfMemHelper.GetSwAddr(WebS2ConfSection.WEBS2_LAN, secAddr);
            int ChAddr(int secAddr) => WebS2ConfMemHelper.GetSwAddr(WebS2ConfSection.WEBS2_CHANN, secAddr);
            int CpAddr(int secAddr) => WebS2ConfMemHelper.GetSwAddr(WebS2ConfSection.WEBS2_COMM, secAddr);
        }
        /// <summary>
        /// Validates the model and the buffer, writes every section in order, and finishes with the
        /// page CRCs. Writing the CRCs last matters: any byte changed afterwards would no longer
        /// match its page CRC.
        /// </summary>
        void EncodeInternal(WebSensor2ConfModel model, ArraySegment<byte> dest)
        {
            if (model == null)
            {
                throw new ArgumentNullException(nameof(model));
            }
            if (dest.Array == null)
            {
                throw new ArgumentException("Destination segment has null array.", nameof(dest));
            }
            // The channel checks run before any byte is written, so an invalid model fails without
            // partially overwriting dest.
            if (model.Channels == null)
            {
                throw new ArgumentException(
                    "Model.Channels is null. Exactly " + CHANNELS_CNT + " channels are required.",
                    nameof(model));
            }
            if (model.Channels.Length != CHANNELS_CNT)
            {
                throw new ArgumentException(
                    $"Model.Channels.Length is {model.Channels.Length}. Exactly {CHANNELS_CNT} channels are required.",
                    nameof(model));
            }
            // Every channel must be non-null here. Because of this, GetChannel's fallback to an
            // empty channel is never reached from this method.
            for (int i = 0; i < model.Channels.Length; i++)
            {
                if (model.Channels[i] == null)
                {
                    throw new ArgumentException(
                        $"Model.Channels[{i}] is null. All {CHANNELS_CNT} channels must be assigned.",
                        nameof(model));
                }
            }
            // Same full-length requirement as DecodeInternal. EncodeRemoteConf satisfies it
            // through its full-size staging buffer.
            if (dest.Count < WebS2ConfMemHelper.SW_CONF_MEM_ADDRESS_LEN)
            {
                throw new ArgumentException(
                    $"Destination segment is too small. Need at least {WebS2ConfMemHelper.SW_CONF_MEM_ADDRESS_LEN} bytes, " +
                    $"but has {dest.Count}.",
                    nameof(dest));
            }

            // The factory and calibration sections are written only when preservation is off.
            // Otherwise their bytes in dest stay as they were.
            if (!_encodePreservesFactoryCalibAdmin)
            {

                // Throws ArgumentOutOfRangeException if ProductID has more than 8 decimal digits;
                // SerNum below follows the same rule.
                WriteBcdFromUInt32(dest, FctAddr(FCT_OFFSET_PRODUCTID), 4, model.ProductID);
                Set(dest, FctAddr(FCT_OFFSET_KIND), model.Kind);
                Set(dest, FctAddr(FCT_OFFSET_CUSTID), model.CustID);
                Set(dest, FctAddr(FCT_OFFSET_HWDEVICE), model.HWDevice);
                Set(dest, FctAddr(FCT_OFFSET_HWPRESS), model.HWPress);
                Set(dest, FctAddr(FCT_OFFSET_HWCO2), model.HWCO2);
                Set(dest, FctAddr(FCT_OFFSET_HWINCL), model.HWIncl);
                Set(dest, FctAddr(FCT_OFFSET_CO2MODE), model.CO2Mode);
                WriteNullTerminatedUtf8(dest, FctAddr(FCT_OFFSET_MODEL), 16, model.Model);
                WriteBytes(dest, FctAddr(FCT_OFFSET_FWINFO), 6, model.FirmwareInfo);
                WriteBytes(dest, FctAddr(FCT_OFFSET_MAC), 6, model.MacAddress);

                WriteBcdFromUInt32(dest, CalAddr(CAL_OFFSET_SERNUM), 4, model.SerNum);
                WriteUInt32(dest, CalAddr(CAL_OFFSET_BATTCHANGE), model.BattChange);
                // A null or short calibration array writes 0.0f for the missing channels, through
                // GetArrayValue.
                for (int i = 0; i < CHANNELS_CNT; i++)
                {
                    int o = CalAddr(CAL_OFFSET_CH0 + i * CAL_CH_STRIDE);
                    WriteSingle(dest, o + 0, GetArrayValue(model.Value1, i));
                    WriteSingle(dest, o + 4, GetArrayValue(model.Adc1, i));
                    WriteSingle(dest, o + 8, GetArrayValue(model.Value2, i));
                    WriteSingle(dest, o + 12, GetArrayValue(model.Adc2, i));
                }
                //Cal KQ
                for (int i = 0; i < 4; i++)
                {
                    // Mirrors the decode layout: block i receives channels 2i and 2i+1 as K, Q, K,
                    // Q.
                    int o = CalAddr(CAL_OFFSET_CAL_KQ + i * CAL_KQ_STRIDE);
                    int j = i * 2;
                    int k = j + 1;
                    WriteSingle(dest, o + 0, GetArrayValue(model.CalK, j));
                    WriteSingle(dest, o + 4, GetArrayValue(model.CalQ, j));
                    WriteSingle(dest, o + 8, GetArrayValue(model.CalK, k));
                    WriteSingle(dest, o + 12, GetArrayValue(model.CalQ, k));
                }
                WriteUInt32(dest, CalAddr(CAL_OFFSET_CALIB_DATE), model.CalibDate);
                WriteUInt32(dest, CalAddr(CAL_OFFSET_CALIB_EXP), model.CalibExp);
                Set(dest, CalAddr(CAL_OFFSET_CALIB_INT), model.CalibInt);

            }

            // General, LAN, channel and communication sections are always written from the model,
            // whichever preservation setting is active.
            Set(dest, GlAddr(GL_OFFSET_DEVMODE1), model.DevMode1);
            Set(dest, GlAddr(GL_OFFSET_DEVMODE2), model.DevMode2);
            Set(dest, GlAddr(GL_OFFSET_RECINT), model.RecInt);
            Set(dest, GlAddr(GL_OFFSET_UPRESS), model.UPress);
            Set(dest, GlAddr(GL_OFFSET_MEMLIM), model.MemLim);
            Set(dest, GlAddr(GL_OFFSET_SYSALARMS), model.SysAlarms);
            WriteUInt16(dest, GlAddr(GL_OFFSET_SYSALDELAY), model.SysAlDelay);
            WriteSingle(dest, GlAddr(GL_OFFSET_APRESS), model.APress);
            WriteSingle(dest, GlAddr(GL_OFFSET_CORPRESS), model.CorPress);
            WriteNullTerminatedUtf8(dest, GlAddr(GL_OFFSET_DESCDEV), 64, model.DescDev);
            Set(dest, GlAddr(GL_OFFSET_RHCALC), model.RHCalc);
            Set(dest, GlAddr(GL_OFFSET_TIMEZONE), model.TimeZone);
            Set(dest, GlAddr(GL_OFFSET_TIMEREZ), model.TimeRez);
            Set(dest, GlAddr(GL_OFFSET_LANG), model.Lang);
            Set(dest, GlAddr(GL_OFFSET_BACKLIGHT), model.Backlight);
            Set(dest, GlAddr(GL_OFFSET_PWRLOAD), model.PWRLoad);

            // The ConfID comes from the encoder identity, not from the model. A generated ID of
            // exactly 16 or more bytes fills the whole field with no terminator, which
            // ReadNullTerminatedUtf8 reads back because it also stops at 16.
            WriteNullTerminatedUtf8(
                dest,
                GlAddr(GL_OFFSET_CONFID),
                16,
                WebSensor2ConfIdBuilder.CreateConfId(_whoEncoded),
                allowMissingNullTerminatorForMaxLenValue: true);

            Set(dest, LanAddr(LAN_OFFSET_DNSPRIORITY), model.DNSPriority);
            Set(dest, LanAddr(LAN_OFFSET_IPV4MODE), model.IPv4Mode);
            Set(dest, LanAddr(LAN_OFFSET_IPV6MODE), model.IPv6Mode);
            Set(dest, LanAddr(LAN_OFFSET_IPV6PREFIX), model.IPv6Prefix);
            WriteBytes(dest, LanAddr(LAN_OFFSET_IPV4DEVADDR), 4, model.IPv4DevAddr);
            WriteBytes(dest, LanAddr(LAN_OFFSET_IPV4GATEWAY), 4, model.IPv4Gateway);
            WriteBytes(dest, LanAddr(LAN_OFFSET_IPV4NETMASK), 4, model.IPv4NetMask);
            WriteBytes(dest, LanAddr(LAN_OFFSET_IPV4DNS1), 4, model.IPv4DNS1);
            WriteBytes(dest, LanAddr(LAN_OFFSET_IPV4DNS2), 4, model.IPv4DNS2);

            WriteBytes(dest, LanAddr(LAN_OFFSET_IPV6DEVADDR), 16, model.IPv6DevAddr);
            WriteBytes(dest, LanAddr(LAN_OFFSET_IPV6ROUTERADDR), 16, model.IPv6RouterAddr);
            WriteBytes(dest, LanAddr(LAN_OFFSET_IPV6DNS1), 16, model.IPv6DNS1);
            WriteBytes(dest, LanAddr(LAN_OFFSET_IPV6DNS2), 16, model.IPv6DNS2);
            WriteBytes(dest, LanAddr(LAN_OFFSET_IPV6BACKUPDNS), 16, model.IPv6BackupDNS);
            WriteNullTerminatedUtf8(dest, LanAddr(LAN_OFFSET_HOSTNAME), 64, model.HostName);


            // The loop uses CHANNELS_CNT rather than model.Channels.Length; both are equal after
            // the checks above.
            for (int i = 0; i < CHANNELS_CNT; i++)
            {
                int o = i * CH_STRIDE;
                // Returns the model's channel. The empty-channel fallback only applies to callers
                // that have not validated Channels.
                var chan = GetChannel(model, i);
    
                Set(dest, ChAddr(o + CH_OFFSET_ACT), chan.Act);
                Set(dest, ChAddr(o + CH_OFFSET_DEC), chan.Dec);
                Set(dest, ChAddr(o + CH_OFFSET_AL1MODE), chan.Al1Mode);
                Set(dest, ChAddr(o + CH_OFFSET_AL2MODE), chan.Al2Mode);
                WriteUInt16(dest, ChAddr(o + CH_OFFSET_AL_I_DELAY), chan.Al_IDelay);
                WriteUInt16(dest, ChAddr(o + CH_OFFSET_AL_II_DELAY), chan.Al_IIDelay);
                WriteSingle(dest, ChAddr(o + CH_OFFSET_CABLER), chan.CableR);
                Set(dest, ChAddr(o + CH_OFFSET_CABLEL), chan.CableL);
                Set(dest, ChAddr(o + CH_OFFSET_CABLES), chan.CableS);
                Set(dest, ChAddr(o + CH_OFFSET_PROBE), chan.Probe);
                WriteNullTerminatedUtf8(dest, ChAddr(o + CH_OFFSET_DESC), 32, chan.Desc);
                WriteSingle(dest, ChAddr(o + CH_OFFSET_A0), chan.A0);
                WriteSingle(dest, ChAddr(o + CH_OFFSET_B0), chan.B0);
                WriteSingle(dest, ChAddr(o + CH_OFFSET_A1), chan.A1);
                WriteSingle(dest, ChAddr(o + CH_OFFSET_B1), chan.B1);
                WriteSingle(dest, ChAddr(o + CH_OFFSET_AL_I_VALUE), chan.Al_IValue);
                WriteSingle(dest, ChAddr(o + CH_OFFSET_AL_I_HYST), chan.Al_IHyst);
                WriteSingle(dest, ChAddr(o + CH_OFFSET_AL_II_VALUE), chan.Al_IIValue);
                WriteSingle(dest, ChAddr(o + CH_OFFSET_AL_II_HYST), chan.Al_IIHyst);
                WriteNullTerminatedUtf8(dest, ChAddr(o + CH_OFFSET_UNIT), 16, chan.Unit);
                WriteNullTerminatedUtf8(dest, ChAddr(o + CH_OFFSET_BIN_INH), 32, chan.BinaryINH);
                WriteNullTerminatedUtf8(dest, ChAddr(o + CH_OFFSET_BIN_INL), 32, chan.BinaryINL);
                Set(dest, ChAddr(o + CH_OFFSET_BINMODE), chan.BinMode);
                Set(dest, ChAddr(o + CH_OFFSET_CALCMODE), chan.CalcMode);
                Set(dest, ChAddr(o + CH_OFFSET_CALCCHXY), chan.CalcChXY);
                WriteSingle(dest, ChAddr(o + CH_OFFSET_CALCA), chan.CalcA);
                WriteSingle(dest, ChAddr(o + CH_OFFSET_CALCB), chan.CalcB);
                WriteSingle(dest, ChAddr(o + CH_OFFSET_CALCC), chan.CalcC);
            }

            Set(dest, CpAddr(CP_OFFSET_WWWENABLE), model.WWWEnable);
            WriteUInt16(dest, CpAddr(CP_OFFSET_TUNNELPORT), model.TunnelPort);
            Set(dest, CpAddr(CP_OFFSET_MODBUSMODE), model.ModBusMode);
            WriteUInt16(dest, CpAddr(CP_OFFSET_MODBUSPORT), model.ModbusPort);

            Set(dest, CpAddr(CP_OFFSET_SNMPMODE), model.SNMPMode);
            Set(dest, CpAddr(CP_OFFSET_SNMPV3AUTHMODE), model.SnmpV3AuthMode);
            Set(dest, CpAddr(CP_OFFSET_SNMPV3PRIVMODE), model.SnmpV3PrivMode);
            Set(dest, CpAddr(CP_OFFSET_SYSLOGENABLE), model.SyslogEnable);
            WriteUInt16(dest, CpAddr(CP_OFFSET_SYSLOGPORT), model.SyslogPort);
            WriteNullTerminatedUtf8(dest, CpAddr(CP_OFFSET_SNMPSYSLOCATION), 32, model.SNMPSysLocation);
            WriteNullTerminatedUtf8(dest, CpAddr(CP_OFFSET_SNMPREADCOMM), 32, model.SNMPReadComm);
            WriteNullTerminatedUtf8(dest, CpAddr(CP_OFFSET_SNMPV3USER), 32, model.SnmpV3User);
            WriteNullTerminatedUtf8(dest, CpAddr(CP_OFFSET_SNMPV3AUTHPWD), 32, model.SnmpV3AuthPassword);
            WriteNullTerminatedUtf8(dest, CpAddr(CP_OFFSET_SNMPV3PRIVPWD), 32, model.SnmpV3PrivPassword);
            WriteNullTerminatedUtf8(dest, CpAddr(CP_OFFSET_SYSLOGADDR), 64, model.SyslogAddr);

            WriteNullTerminatedUtf8(dest, CpAddr(CP_OFFSET_EMAIL_SMTPADDR), 64, model.EmailSMTPAddr);
            WriteNullTerminatedUtf8(dest, CpAddr(CP_OFFSET_EMAIL_FROM), 64, model.EmailFrom);
            WriteNullTerminatedUtf8(dest, CpAddr(CP_OFFSET_EMAIL_USERNAME), 48, model.EmailUserName);
            WriteNullTerminatedUtf8(dest, CpAddr(CP_OFFSET_EMAIL_PASSWORD), 48, model.EmailPassword);
            WriteBytes(dest, CpAddr(CP_OFFSET_EMAIL_ALARMBITS), 16, model.EmailAlarmBits);
            Set(dest, CpAddr(CP_OFFSET_EMAIL_MEMORY), model.EmailMemory);
            Set(dest, CpAddr(CP_OFFSET_EMAIL_SYSTEM), model.EmailSystem);
            Set(dest, CpAddr(CP_OFFSET_EMAIL_KEEPALIVE), model.EmailKeepAliveRep);
            Set(dest, CpAddr(CP_OFFSET_EMAIL_ENABLE), model.EmailEnable);
            WriteUInt16(dest, CpAddr(CP_OFFSET_EMAIL_SMTPPORT), model.EmailSMTPPort);
            WriteUInt16(dest, CpAddr(CP_OFFSET_EMAIL_ALARMREPINT), model.EmailAlarmRepInt);
            WriteUInt16(dest, CpAddr(CP_OFFSET_EMAIL_KEEPALIVEREPINT), model.EmailKeepAliveRepInt);
            WriteNullTerminatedUtf8(dest, CpAddr(CP_OFFSET_EMAIL_TO1), 56, model.EmailTo1);
            WriteNullTerminatedUtf8(dest, CpAddr(CP_OFFSET_EMAIL_TO2), 56, model.EmailTo2);
            WriteNullTerminatedUtf8(dest, CpAddr(CP_OFFSET_EMAIL_TO3), 56, model.EmailTo3);
            WriteNullTerminatedUtf8(dest, CpAddr(CP_OFFSET_EMAIL_TO4), 56, model.EmailTo4);

            Set(dest, CpAddr(CP_OFFSET_CLOUDMODE), model.CloudMode);
            Set(dest, CpAddr(CP_OFFSET_CLOUDFLAGS), model.CloudFlags);
            WriteUInt16(dest, CpAddr(CP_OFFSET_COMETINTERVAL), model.MelvitiaInterval);
            WriteUInt16(dest, CpAddr(CP_OFFSET_USRINTERVAL), model.UsrInterval);
            WriteNullTerminatedUtf8(dest, CpAddr(CP_OFFSET_COMETURL), 112, model.MelvitiaURL);
            WriteNullTerminatedUtf8(dest, CpAddr(CP_OFFSET_USRURL), 112, model.UsrURL);

            // Recomputes a CRC for every page address that WebS2ConfMemHelper reports for the
            // values section. This covers bytes written by this method and any preserved bytes on
            // those pages.
            foreach (var off in WebS2ConfMemHelper.GetPageSwAddresses(WebS2ConfSection.WEBS2_VALUES))
            {
                UpdateCrc(dest, off, WebS2ConfMemHelper.PAGE_LEN);
            }

            // Same mappers as in DecodeInternal, so encode writes exactly the addresses decode
            // reads.
            int FctAddr(int secAddr) => WebS2ConfMemHelper.GetSwAddr(WebS2ConfSection.WEBS2_AB, secAddr);
            int CalAddr(int secAddr) => WebS2ConfMemHelper.GetSwAddr(WebS2ConfSection.WEBS2_CAL, secAddr);
            int GlAddr(int secAddr) => WebS2ConfMemHelper.GetSwAddr(WebS2ConfSection.WEBS2_GENERAL, secAddr);
            int LanAddr(int secAddr) => WebS2ConfMemHelper.GetSwAddr(WebS2ConfSection.WEBS2_LAN, secAddr);
            int ChAddr(int secAddr) => WebS2ConfMemHelper.GetSwAddr(WebS2ConfSection.WEBS2_CHANN, secAddr);
            int CpAddr(int secAddr) => WebS2ConfMemHelper.GetSwAddr(WebS2ConfSection.WEBS2_COMM, secAddr);
        }

        /// <summary>
        /// Reads one byte at a segment-relative index. Bounds are enforced only by the array
        /// itself.
        /// </summary>
        static byte Get(ArraySegment<byte> seg, int index)
        {
            return seg.Array[seg.Offset + index];
        }

        /// <summary>
        /// Returns a new array, so the model does not share storage with the source buffer.
        /// </summary>
        static byte[] SliceToArray(ArraySegment<byte> seg, int index, int count)
        {
            var result = new byte[count];
            Buffer.BlockCopy(seg.Array, seg.Offset + index, result, 0, count);
            return result;
        }

        /// <summary>
        /// Decodes up to maxLen bytes as UTF-8, stopping at the first zero. A field filled
        /// completely with non-zero bytes yields all maxLen bytes.
        /// </summary>
        static string ReadNullTerminatedUtf8(ArraySegment<byte> seg, int index, int maxLen)
        {
            int start = seg.Offset + index;
            int len = 0;

            // maxLen is checked first so the loop never reads past the field, even when there is
            // no terminator.
            while (len < maxLen && seg.Array[start + len] != 0)
            {
                len++;
            }

            // Encoding.UTF8 replaces invalid byte sequences with U+FFFD rather than throwing.
            return Encoding.UTF8.GetString(seg.Array, start, len);
        }

        /// <summary>
        /// Packed BCD, most significant byte first, high nibble before low nibble. For example 0x12
        /// 0x34 0x56 0x78 gives 12345678.
        /// </summary>
        static uint BcdToUInt32(ArraySegment<byte> seg, int index, int count)
        {
            uint value = 0;
            int start = seg.Offset + index;

            for (int i = 0; i < count; i++)
            {
                byte b = seg.Array[start + i];
                int hi = (b >> 4) & 0x0F;
                int lo = b & 0x0F;

                // Any nibble from A to F makes the field invalid, and the whole decode fails.
                if (hi > 9 || lo > 9)
                {
                    throw new FormatException("Invalid BCD digit.");
                }

                // Each byte contributes two decimal digits: the high nibble is shifted in first,
                // then the low one.
                value = value * 10 + (uint)hi;
                value = value * 10 + (uint)lo;
            }

            return value;
        }

        /// <summary>
        /// Little-endian uint32 built byte by byte, so host endianness does not matter. Bytes 01 00
        /// 00 00 give 1.
        /// </summary>
        static uint ReadUInt32(ArraySegment<byte> seg, int index)
        {
            int p = seg.Offset + index;
            return (uint)seg.Array[p]
                | ((uint)seg.Array[p + 1] << 8)
                | ((uint)seg.Array[p + 2] << 16)
                | ((uint)seg.Array[p + 3] << 24);
        }

        /// <summary>
        /// Little-endian uint16: bytes 34 12 give 0x1234.
        /// </summary>
        static ushort ReadUInt16(ArraySegment<byte> seg, int index)
        {
            int p = seg.Offset + index;
            return (ushort)(seg.Array[p] | (seg.Array[p + 1] << 8));
        }

        /// <summary>
        /// BitConverter uses the host byte order, whereas the integer helpers always use
        /// little-endian. The two only differ on a big-endian host.
        /// </summary>
        static float ReadSingle(ArraySegment<byte> seg, int index)
        {
            return BitConverter.ToSingle(seg.Array, seg.Offset + index);
        }

        /// <summary>
        /// Returns a new default channel for a null array, an out-of-range index or a null entry,
        /// so callers always get a usable object.
        /// </summary>
        static WebSensor2ConfModel.Channel GetChannel(WebSensor2ConfModel model, int index)
        {
            if (model.Channels == null || index < 0 || index >= model.Channels.Length || model.Channels[index] == null)
            {
                return new WebSensor2ConfModel.Channel();
            }

            return model.Channels[index];
        }

        /// <summary>
        /// Missing arrays or indexes read as 0.0f. This lets encoding proceed when calibration
        /// arrays are null or shorter than CHANNELS_CNT.
        /// </summary>
        static float GetArrayValue(float[] arr, int index)
        {
            if (arr == null || index < 0 || index >= arr.Length)
                return 0.0f;
            return arr[index];
        }

        /// <summary>
        /// Writes one byte at a segment-relative index, with no bounds check beyond the array's
        /// own.
        /// </summary>
        static void Set(ArraySegment<byte> seg, int index, byte value)
        {
            seg.Array[seg.Offset + index] = value;
        }

        /// <summary>
        /// Fills a fixed-size binary field. It zeroes all count bytes first, then copies at most
        /// count bytes from src.
        /// </summary>
        static void WriteBytes(ArraySegment<byte> seg, int index, int count, byte[] src)
        {
            int start = seg.Offset + index;

            // Zeroing first means a shorter source, such as a 4-byte value in a 6-byte field,
            // leaves zeros rather than old data in the tail.
            for (int i = 0; i < count; i++)
            {
                seg.Array[start + i] = 0;
            }

            // A null or empty source leaves the field all zeros.
            if (src == null || src.Length == 0)
            {
                return;
            }

            // Bytes of src beyond count are silently dropped.
            int copyCount = Math.Min(count, src.Length);
            Buffer.BlockCopy(src, 0, seg.Array, start, copyCount);
        }
        /// <summary>
        /// Writes value as UTF-8 into a maxLen-byte field. The field is zero-padded, and in the
        /// normal case always ends with a zero.
        /// </summary>
        static void WriteNullTerminatedUtf8(ArraySegment<byte> seg, int index, int maxLen, string value,
            bool allowMissingNullTerminatorForMaxLenValue = false)
        {
            int start = seg.Offset + index;

            // Clearing the whole field removes old text longer than the new value. A null or empty
            // value leaves only zeros, which decodes as "".
            for (int i = 0; i < maxLen; i++)
            {
                seg.Array[start + i] = 0;
            }

            if (string.IsNullOrEmpty(value))
            {
                return;
            }

            var bytes = Encoding.UTF8.GetBytes(value);
            // Opt-in mode: a value of maxLen bytes or more fills the field exactly, with no
            // terminator. Decoding still works because it is bounded by the same maxLen.
            if (allowMissingNullTerminatorForMaxLenValue && bytes.Length >= maxLen)
            {
                Buffer.BlockCopy(bytes, 0, seg.Array, start, maxLen);
                return;
            }

            // Normal mode keeps one byte for the terminator. With maxLen 16 and a 20-byte value,
            // 15 bytes are copied and a zero goes at position 15.
            int copyCount = Math.Min(maxLen - 1, bytes.Length);
            Buffer.BlockCopy(bytes, 0, seg.Array, start, copyCount);
            seg.Array[start + copyCount] = 0;
        }

        /// <summary>
        /// Little-endian: 0x1234 is stored as 34 12, the inverse of ReadUInt16.
        /// </summary>
        static void WriteUInt16(ArraySegment<byte> seg, int index, ushort value)
        {
            int p = seg.Offset + index;
            seg.Array[p] = (byte)(value & 0xFF);
            seg.Array[p + 1] = (byte)((value >> 8) & 0xFF);
        }

        /// <summary>
        /// Little-endian, lowest byte first, the inverse of ReadUInt32.
        /// </summary>
        static void WriteUInt32(ArraySegment<byte> seg, int index, uint value)
        {
            int p = seg.Offset + index;
            seg.Array[p] = (byte)(value & 0xFF);
            seg.Array[p + 1] = (byte)((value >> 8) & 0xFF);
            seg.Array[p + 2] = (byte)((value >> 16) & 0xFF);
            seg.Array[p + 3] = (byte)((value >> 24) & 0xFF);
        }

        /// <summary>
        /// Copies the four bytes BitConverter produces for the host, the inverse of ReadSingle.
        /// </summary>
        static void WriteSingle(ArraySegment<byte> seg, int index, float value)
        {
            var bytes = BitConverter.GetBytes(value);
            Buffer.BlockCopy(bytes, 0, seg.Array, seg.Offset + index, 4);
        }

        /// <summary>
        /// Packs value as count*2 decimal digits, most significant first. For 1234 with count 4 the
        /// text "00001234" becomes 00 00 12 34.
        /// </summary>
        static void WriteBcdFromUInt32(ArraySegment<byte> seg, int index, int count, uint value)
        {
            int digitsCnt = count * 2;

            var s = value.ToString();
            // Values that do not fit are rejected rather than truncated; with count 4, anything
            // above 99,999,999 throws.
            if (s.Length > digitsCnt)
            {
                throw new ArgumentOutOfRangeException(nameof(value), value, $"Value has more than {digitsCnt} digits.");
            }

            // Left-padding with zeros fixes the digit count, so each byte gets exactly one digit
            // pair.
            s = s.PadLeft(digitsCnt, '0');
            int p = seg.Offset + index;

            for (int i = 0; i < count; i++)
            {
                int hi = s[i * 2] - '0';
                int lo = s[i * 2 + 1] - '0';

                if ((uint)hi > 9 || (uint)lo > 9)
                {
                    throw new FormatException("Invalid digit for BCD.");
                }

                // The even-position digit goes in the high nibble and the odd one in the low
                // nibble, matching BcdToUInt32.
                seg.Array[p + i] = (byte)((hi << 4) | lo);
            }
        }

        /// <summary>
        /// Computes a CRC-16 over the first length-2 bytes of the page and stores it in the page's
        /// last two bytes. For a page of length L, bytes 0..L-3 are covered.
        /// </summary>
        static void UpdateCrc(ArraySegment<byte> seg, int offset, int length)
        {
            // The offset is page-relative to the segment; the CRC bytes themselves are excluded
            // from the calculation.
            var crc = Melvitia.Utils.CalcUtils.Crc16.CalcCRC16(seg.Array, seg.Offset + offset, length - 2);
            // The CRC is stored high byte first, unlike the little-endian integer fields.
            seg.Array[seg.Offset + offset + length - 2] = (byte)((crc >> 8) & 0xFF);
            seg.Array[seg.Offset + offset + length - 1] = (byte)(crc & 0xFF);
        }
    }
}
