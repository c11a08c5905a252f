using System;
using Melvitia.Common.DataManage;
using Melvitia.Configuration.Types;
using Melvitia.Configuration.Types.Multilogger;
using Melvitia.StringUtils;
using Melvitia.Types;

namespace Melvitia.Configuration.Builder.Multilogger
{
    /// <summary>
    /// Decodes the 65536-byte Multilogger configuration.
    /// </summary>
    /// <remarks>
    /// Layout (numbers little endian, strings one byte a character, NUL-terminated or filling their field):
    /// <list type="bullet">
    /// <item>0 device application (DevKind); 1-2 unique device kind; 4-7 serial number in BCD; 8-23 model;
    /// 255 configuration number.</item>
    /// <item>Global part, 256-511: 256 record interval code; 257 record type; 258 record mode; 264-327 device
    /// description; 328, 344, 360, 376 the low and high state titles of binary input A (input 2), then of B
    /// (input 3), 16 bytes each.</item>
    /// <item>Channel part, 512-1535: 16 channels of 64 bytes: +0 flags (bit 0 recorded, bits 1 and 2 alarm 1
    /// and 2 enabled); +1 input number; +2 decimal places; +16 unit (16); +32 description (32).</item>
    /// <item>Inputs, 1536-2047: 16 inputs of 32 bytes: +0 input number (0: no input); +1 probe flags (bit 0
    /// binary); +2 description (30).</item>
    /// </list>
    /// The extended page head of a record carries the configuration number, the global and the channel part.
    /// </remarks>
    public class ConfigurationBuilderMultilogger
    {
        #region Constants

        /// <summary>
        /// DecodeForRecord accepts only this exact length; a longer buffer is rejected too.
        /// </summary>
        public const int SIZE_CONFIG = 65536;
        public const int CHANNELS_COUNT = 16;
        public const int INPUTS_COUNT = 16;

        private const int POS_DEV_KIND = 0;
        private const int POS_KIND = 1;
        private const int POS_SERIAL_NUMBER = 4;
        private const int POS_MODEL = 8;
        private const int POS_INTERVAL = 256;
        private const int POS_RECORD_TYPE = 257;
        private const int POS_RECORD_MODE = 258;
        private const int POS_DESCRIPTION = 264;
        private const int POS_BINARY_TITLES = 328;
        private const int POS_CHANNELS = 512;
        private const int POS_INPUTS = 1536;

        private const int SIZE_CHANNEL = 64;
        private const int SIZE_INPUT = 32;
        private const int SIZE_TITLE = 16;

        #endregion

        #region Constructor

        /// <summary>
        /// Creates a builder for the configuration of a device with <paramref name="firmware"/> (null: any).
        /// </summary>
        public ConfigurationBuilderMultilogger(FirmwareMelvitiaType firmware)
        {
            Firmware = firmware;
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Firmware of the device the configuration belongs to, null when any.
        /// </summary>
        public FirmwareMelvitiaType Firmware { get; private set; }

        #endregion

        #region Public methods

        /// <summary>
        /// Decodes <paramref name="rawConfig"/> into <paramref name="config"/>; false with the error when it can't.
        /// </summary>
        public bool DecodeForRecord(byte[] rawConfig, ConfigurationMultiLogger config, out ConfigurationBuilderMultiloggerError error)
        {
            // Nothing has been written to config yet when the length check fails.
            if (rawConfig == null || rawConfig.Length != SIZE_CONFIG)
            {
                error = ConfigurationBuilderMultiloggerError.InvalidLength;
                return false;
            }

            config.DevKind = rawConfig[POS_DEV_KIND];
            // BitConverter uses the machine byte order, which matches this little-endian layout
            // only on little-endian machines.
            config.Kind = BitConverter.ToUInt16(rawConfig, POS_KIND);
            config.SerialNumber = BitConverter.ToUInt32(rawConfig, POS_SERIAL_NUMBER);
            config.Model = StringHelper.GetTerminatedString(rawConfig, POS_MODEL, 16);
            config.RecordInterval = new RecordInterval(rawConfig[POS_INTERVAL], null);
            config.RecordType = (RecordTypeEnum)rawConfig[POS_RECORD_TYPE];
            config.RecordMode = (RecordModeEnum)rawConfig[POS_RECORD_MODE];
            config.DeviceDescription = StringHelper.GetTerminatedString(rawConfig, POS_DESCRIPTION, 64);
            config.BinaryStateFalseDescriptionA = StringHelper.GetTerminatedString(rawConfig, POS_BINARY_TITLES, SIZE_TITLE);
            config.BinaryStateTrueDescriptionA = StringHelper.GetTerminatedString(rawConfig, POS_BINARY_TITLES + SIZE_TITLE, SIZE_TITLE);
            config.BinaryStateFalseDescriptionB = StringHelper.GetTerminatedString(rawConfig, POS_BINARY_TITLES + 2 * SIZE_TITLE, SIZE_TITLE);
            config.BinaryStateTrueDescriptionB = StringHelper.GetTerminatedString(rawConfig, POS_BINARY_TITLES + 3 * SIZE_TITLE, SIZE_TITLE);

            // The lists are cleared first, so a reused config gets exactly this configuration's
            // channels and inputs rather than appended ones.
            config.Channels.Clear();
            for (int i = 0; i < CHANNELS_COUNT; i++)
            {
                // Channel i starts at 512 + 64 * i. The last channel (i = 15) starts at 1472 and
                // ends at 1535.
                int o = POS_CHANNELS + i * SIZE_CHANNEL;
                byte flags = rawConfig[o];
                ChannelMultilogger channel = new ChannelMultilogger
                {
                    Number = i + 1,
                    Recording = (flags & 1) != 0,
                    Input = rawConfig[o + 1],
                    Decimals = rawConfig[o + 2],
                    PhysicalUnit = StringHelper.GetTerminatedString(rawConfig, o + 16, 16),
                    Description = StringHelper.GetTerminatedString(rawConfig, o + 32, 32)
                };
                // Alarm 1 comes from bit 1 and alarm 2 from bit 2. The list index is the alarm
                // number minus one.
                channel.Alarms.Add(new AlarmMultilogger { Enabled = (flags & 2) != 0 });
                channel.Alarms.Add(new AlarmMultilogger { Enabled = (flags & 4) != 0 });
                config.Channels.Add(channel);
            }

            config.Inputs.Clear();
            for (int i = 0; i < INPUTS_COUNT; i++)
            {
                // Input slot i starts at 1536 + 32 * i, so slot 15 starts at 2016.
                int o = POS_INPUTS + i * SIZE_INPUT;
                // Input number 0 marks an empty slot. Because empty slots are skipped, Inputs may
                // hold fewer than 16 entries, and a list index is not the slot number.
                if (rawConfig[o] == 0)
                    continue;
                config.Inputs.Add(new DeviceInput
                {
                    Number = rawConfig[o],
                    IsProbeBinary = (rawConfig[o + 1] & 1) != 0,
                    Description = StringHelper.GetTerminatedString(rawConfig, o + 2, 30)
                });
            }

            error = ConfigurationBuilderMultiloggerError.None;
            return true;
        }

        #endregion
    }
}
