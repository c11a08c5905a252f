using System;
using Melvitia.Configuration.Types;
using Melvitia.Configuration.Types.ULogger;
using Melvitia.StringUtils;
using Melvitia.Types;

namespace Melvitia.Configuration.Builder.ULogger
{
    /// <summary>
    /// Decodes the ULogger configuration (64 KiB + 512 bytes).
    /// </summary>
    /// <remarks>
    /// Layout (numbers little endian, strings one byte a character, NUL-terminated or filling their field):
    /// <list type="bullet">
    /// <item>0 device application (DevKind); 1-2 unique device kind; 4-7 serial number in BCD; 8-23 model.</item>
    /// <item>Global part, 512-767: 512 record interval code; 513 record mode; 514 record type; 515 default temperature
    /// unit (0 Celsius, 1 Fahrenheit); 516 pressure type code; 520-523 default atmospheric pressure in hPa (single);
    /// 528-591 device description; 592 the high and low state titles of binary inputs 1-4, 16 bytes each
    /// (input 1 high, input 1 low, input 2 high, ...).</item>
    /// <item>Channel part, 768-1791: 8 channels of 128 bytes: +0 flags (bit 0 recorded, bit 1 measured, bits 2 and 3
    /// alarm 1 and 2 enabled); +1 channel type (<see cref="ChannelTypeEnum"/>); +2 input number; +3 decimal places;
    /// +16 unit (16); +32 description (32).</item>
    /// </list>
    /// The extended page head of a record carries the global and the channel part.
    /// </remarks>
    public class ConfigurationBuilderULogger
    {
        #region Nested types

        /// <summary>
        /// Who encoded a configuration.
        /// </summary>
        public enum ConfId_WhoEncodedEnum
        {
            Unknown,
            MelvitiaVision,
        }

        #endregion

        #region Constants

        /// <summary>
        /// 65536 + 512 = 66048 bytes.
        /// </summary>
        public const int SIZE_CONFIG = 64 * 1024 + 512;
        public const int CHANNELS_COUNT = 8;

        private const int POS_DEV_KIND = 0;
        private const int POS_KIND = 1;
        private const int POS_SERIAL_NUMBER = 4;
        private const int POS_MODEL = 8;
        private const int POS_INTERVAL = 512;
        private const int POS_RECORD_MODE = 513;
        private const int POS_RECORD_TYPE = 514;
        private const int POS_TEMPERATURE_UNIT = 515;
        private const int POS_PRESSURE_UNIT = 516;
        private const int POS_PRESSURE_DEFAULT = 520;
        private const int POS_DESCRIPTION = 528;
        private const int POS_BINARY_TITLES = 592;
        private const int POS_CHANNELS = 768;

        private const int SIZE_CHANNEL = 128;
        private const int SIZE_TITLE = 16;

        #endregion

        #region Constructor

        /// <summary>
        /// Creates a builder for the configuration of a device with <paramref name="firmware"/> (null: any),
        /// encoded by <paramref name="whoEncoded"/>.
        /// </summary>
        public ConfigurationBuilderULogger(FirmwareMelvitiaType firmware, ConfId_WhoEncodedEnum whoEncoded)
        {
            Firmware = firmware;
            WhoEncoded = whoEncoded;
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Firmware of the device the configuration belongs to, null when any.
        /// </summary>
        public FirmwareMelvitiaType Firmware { get; private set; }

        /// <summary>
        /// Who encoded the configurations this builder handles.
        /// </summary>
        public ConfId_WhoEncodedEnum WhoEncoded { get; private set; }

        #endregion

        #region Public methods

        /// <summary>
        /// Decodes the configuration at <paramref name="offset"/> of <paramref name="data"/> into
        /// <paramref name="config"/>; false with the error when it can't.
        /// </summary>
        public bool Decode(byte[] data, int offset, ConfigurationULogger config, FirmwareMelvitiaType fw, out ConfigurationBuilderError error)
        {
            // Writing the check as data.Length - offset avoids overflowing offset + SIZE_CONFIG. A
            // longer buffer is accepted; only SIZE_CONFIG bytes from offset are read.
            if (data == null || offset < 0 || data.Length - offset < SIZE_CONFIG)
            {
                error = ConfigurationBuilderError.InvalidLength;
                return false;
            }

            config.DevKind = data[offset + POS_DEV_KIND];
            config.Kind = BitConverter.ToUInt16(data, offset + POS_KIND);
            config.SerialNumber = BitConverter.ToUInt32(data, offset + POS_SERIAL_NUMBER);
            config.Model = StringHelper.GetTerminatedString(data, offset + POS_MODEL, 16);
            config.RecordInterval = data[offset + POS_INTERVAL];
            config.RecordMode = (RecordModeEnum)data[offset + POS_RECORD_MODE];
            config.RecordType = (RecordTypeULoggerEnum)data[offset + POS_RECORD_TYPE];
            config.TemperatureUnitDefault = (TemperatureUnitEnum)data[offset + POS_TEMPERATURE_UNIT];
            config.PressureUnit = data[offset + POS_PRESSURE_UNIT];
            // This reads a single in machine byte order, like the other BitConverter reads.
            config.PressureDefaultAtmospheric = BitConverter.ToSingle(data, offset + POS_PRESSURE_DEFAULT);
            config.DeviceDescription = StringHelper.GetTerminatedString(data, offset + POS_DESCRIPTION, 64);
            for (int i = 0; i < 4; i++)
            {
                // Each input has 32 bytes, high title first. Input i's high title is at 592 + 32 *
                // i and its low title at 608 + 32 * i; input 4 ends at 719.
                int o = offset + POS_BINARY_TITLES + i * 2 * SIZE_TITLE;
                config.BinaryStateHighDescriptions[i] = StringHelper.GetTerminatedString(data, o, SIZE_TITLE);
                config.BinaryStateLowDescriptions[i] = StringHelper.GetTerminatedString(data, o + SIZE_TITLE, SIZE_TITLE);
            }

            // The list is cleared first, so the eight channels replace the list of a reused config
            // rather than extend it.
            config.Channels.Clear();
            for (int i = 0; i < CHANNELS_COUNT; i++)
            {
                // Channel i starts at 768 + 128 * i. Channel 8 starts at 1664 and ends at 1791.
                int o = offset + POS_CHANNELS + i * SIZE_CHANNEL;
                byte flags = data[o];
                ChannelTypeEnum type = (ChannelTypeEnum)data[o + 1];
                // IsBinar depends on the ChannelTypeEnum order: every type from BinaryInput1State
                // through SwitchTeploIndirect counts as binary.
                ChannelULogger channel = new ChannelULogger
                {
                    Number = i + 1,
                    Recording = (flags & 1) != 0,
                    Measuring = (flags & 2) != 0,
                    Type = type,
                    IsBinar = type >= ChannelTypeEnum.BinaryInput1State && type <= ChannelTypeEnum.SwitchTeploIndirect,
                    InputNumber = data[o + 2],
                    Decimals = data[o + 3],
                    PhysicalUnit = StringHelper.GetTerminatedString(data, o + 16, 16),
                    Description = StringHelper.GetTerminatedString(data, o + 32, 32)
                };
                // Alarm 1 comes from bit 2 and alarm 2 from bit 3, one bit higher than in the
                // Multilogger layout, because bit 1 here is Measuring.
                channel.Alarms.Add(new AlarmULogger { Enabled = (flags & 4) != 0 });
                channel.Alarms.Add(new AlarmULogger { Enabled = (flags & 8) != 0 });
                config.Channels.Add(channel);
            }

            error = ConfigurationBuilderError.None;
            return true;
        }

        #endregion
    }
}
