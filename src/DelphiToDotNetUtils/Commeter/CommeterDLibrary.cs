using System;
using System.Collections.Generic;
using Melvitia.DelphiToDotNetUtils;
using Melvitia.Errors;

namespace DelphiToDotNetUtils
{
    /// <summary>
    /// Opens a Commeter record: its configuration, channels, values and interrupts.
    /// </summary>
    /// <remarks>
    /// Configuration, 256 bytes (numbers little endian; strings are a length byte, then one-byte characters):
    /// 0-1 device type; 2-5 serial number; 6 description (31 characters). Channels 1-6 at 64 + 32 x (n - 1):
    /// +0 flags (bit 0 exists, bit 1 alarm watched); +1 type (Melvitia.Device.DeviceChannelTypes); +2 decimal places;
    /// +4 low and +8 high alarm limit (singles, °C for temperatures); +12 unit (7 characters); +20 description (11).
    /// <para>
    /// Record data, entries one after the other, each starting with a tag byte; times are device times
    /// (Melvitia.Utils.ConvertUtils.DateTimeConverts):
    /// 0x01 row: +1 state (0 plain, 1 after an interrupt, 2 fluctuation), +2 time, +6 a 4-byte value
    /// (Melvitia.Types.FloatAndStateCommon) for each existing channel in channel order;
    /// 0x03 interrupt: +1 cause, +2 begin, +6 end; 0xFF or the end of the data ends the record (see LibBytes.ReadRecord
    /// for the reports).
    /// </para>
    /// </remarks>
    public class CommeterDLibrary : IDisposable
    {
        #region Constants

        public const int SIZE_CONFIG = 256;
        public const int CHANNELS_COUNT = 6;

        private const int POS_CHANNELS = 64;
        private const int SIZE_CHANNEL = 32;

        private const byte TAG_ANALOG = 0x01;
        private const byte TAG_INTERRUPT = 0x03;

        #endregion

        #region Private declarations

        /// <summary>
        /// Size of a row of the opened record's configuration.
        /// </summary>
        private int rowSize;

        #endregion

        #region Public properties

        /// <summary>
        /// Where the problems found are reported.
        /// </summary>
        public List<ErrorReport> ErrorReports { get; set; } = new List<ErrorReport>();

        public LibDConfiguration Configuration { get; private set; }
        public List<LibDChannelConfiguration> ChannelsConfiguration { get; private set; } = new List<LibDChannelConfiguration>();
        public List<LibDAnalogSample> AnalogSamples { get; private set; } = new List<LibDAnalogSample>();
        public List<LibDAnalogInterrupt> AnalogInterrupts { get; private set; } = new List<LibDAnalogInterrupt>();

        #endregion

        #region Public methods

        /// <summary>
        /// Opens the record <paramref name="data"/> made with <paramref name="config"/>; false with a report when it can't.
        /// </summary>
        public bool OpenRecord(byte[] data, byte[] config)
        {
            // Results of the previous record are cleared first. ErrorReports is not cleared and
            // keeps collecting across opens.
            Close();
            return LibBytes.ReadRecord(data, config, SIZE_CONFIG, ErrorReports, ReadConfiguration, EntrySize, index =>
            {
                // Only analog and interrupt tags have an entry size, and anything not analog is
                // read as a 10-byte interrupt with cause at +1, begin at +2 and end at +6.
                if (data[index] == TAG_ANALOG)
                    AnalogSamples.Add(ReadRow(data, index));
                else
                    AnalogInterrupts.Add(new LibDAnalogInterrupt { Cause = data[index + 1], BeginTime = LibBytes.Time(data, index + 2), EndTime = LibBytes.Time(data, index + 6) });
            });
        }

        /// <summary>
        /// Releases the opened record.
        /// </summary>
        public void Dispose()
        {
            Close();
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Returns 0 for any other tag. rowSize is only correct after ReadConfiguration has run for
        /// the current config.
        /// </summary>
        private int EntrySize(byte tag)
        {
            if (tag == TAG_INTERRUPT)
                return 10;
            return tag == TAG_ANALOG ? rowSize : 0;
        }

        /// <summary>
        /// The lists are emptied, not replaced, so callers holding a reference to one see it
        /// emptied too.
        /// </summary>
        private void Close()
        {
            Configuration = null;
            ChannelsConfiguration.Clear();
            AnalogSamples.Clear();
            AnalogInterrupts.Clear();
        }

        private void ReadConfiguration(byte[] config)
        {
            int len;
            // BitConverter reads in the machine's byte order, which matches the little-endian
            // layout only on little-endian hosts.
            Configuration = new LibDConfiguration
            {
                DeviceType = BitConverter.ToUInt16(config, 0),
                SerialNumber = BitConverter.ToInt32(config, 2)
            };
            Configuration.Description = LibBytes.ShortString(config, 6, 31, out len);
            Configuration.DescriptionLen = len;
            for (int i = 0; i < CHANNELS_COUNT; i++)
            {
                // Channel i starts at 64 + 32i, so channel 1 is at 64 and channel 6 at 224, ending
                // inside the 256 bytes.
                int o = POS_CHANNELS + i * SIZE_CHANNEL;
                LibDChannelConfiguration channel = new LibDChannelConfiguration
                {
                    ChanNumber = i + 1,
                    ChanExists = (config[o] & 1) != 0,
                    ChanAlarm = (config[o] & 2) != 0,
                    ChanType = config[o + 1],
                    ChanDecimalPlaces = config[o + 2],
                    ChanAlarmL = BitConverter.ToSingle(config, o + 4),
                    ChanAlarmH = BitConverter.ToSingle(config, o + 8)
                };
                // The unit holds up to 7 characters and the description up to 11, as the layout
                // gives them.
                channel.ChanUnit = LibBytes.ShortString(config, o + 12, 7, out len);
                channel.ChanUnitLen = len;
                channel.ChanDescription = LibBytes.ShortString(config, o + 20, 11, out len);
                channel.ChanDescriptionLen = len;
                ChannelsConfiguration.Add(channel);
            }
            // A row is the tag, state and 4-byte time (6 bytes) plus 4 bytes per existing channel.
            // For example, 4 existing channels give 22 bytes.
            rowSize = 6 + 4 * ChannelsConfiguration.FindAll(x => x.ChanExists).Count;
        }

        private LibDAnalogSample ReadRow(byte[] data, int index)
        {
            // Values keep their channel's index. A missing channel, or a value LibBytes.Value
            // gives as null, reads as INVALID_VALUE.
            double[] values = new double[CHANNELS_COUNT];
            int o = index + 6;
            for (int i = 0; i < CHANNELS_COUNT; i++)
            {
                values[i] = LibBytes.INVALID_VALUE;
                if (!ChannelsConfiguration[i].ChanExists)
                    continue;
                values[i] = LibBytes.Value(data, o) ?? LibBytes.INVALID_VALUE;
                // The offset moves only for existing channels, because rows pack their values
                // without gaps.
                o += 4;
            }
            return new LibDAnalogSample { Interrupt = data[index + 1], Time = LibBytes.Time(data, index + 2), ChannelsValue = values };
        }

        #endregion
    }
}
