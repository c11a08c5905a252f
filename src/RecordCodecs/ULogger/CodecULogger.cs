/*
 * Decodes a ULogger record memory image (rawData, split into 4096-byte pages) into devices,
 * channels and samples stored in RecordData. Decode checks the inputs and calls InternalDecode.
 * InternalDecode indexes the valid pages, sorts them by the 16-bit value at each page start,
 * resets the running state and decodes each page in turn. Each page begins with a simple or
 * extended head, which may rebuild the configuration and append a new device and channel set. A
 * stream of records follows, told apart by the word at offset 2; unmarked words are read as blocks
 * of analog values. The last* fields carry alarms, the status word, channel ranges and interrupt
 * flags across pages, so most samples are emitted only on change.
 */
using Melvitia.CommunicationLibraryCommon.Protocols.OndraProtocols;
using Melvitia.CommunicationLibraryCommon.Protocols.OndraProtocols.ULoggerProtocol;
using Melvitia.Configuration.Builder;
using Melvitia.Configuration.Builder.ULogger;
using Melvitia.Configuration.Types;
using Melvitia.Configuration.Types.ULogger;
using Melvitia.Errors;
using Melvitia.MSXUtils;
using Melvitia.Quantities;
using Melvitia.RecordCodecs.Constants;
using Melvitia.RecordCodecs.Resources;
using Melvitia.Types;
using Melvitia.Utils.ConvertUtils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Melvitia.RecordCodecs.ULogger
{
    /// <summary>
    /// Codec for ULogger devices.
    /// </summary>
    public class CodecULogger : Codec
    {
        #region Constants

        /// <summary>
        /// Each PART_MARK_* value is built with BitConverter from two bytes, and the word at offset
        /// 2 of a page or record is read with BitConverter too. The comparisons therefore match
        /// byte for byte whatever the platform byte order.
        /// </summary>
        private static readonly UInt16 PART_MARK_HEAD_EXTEND = BitConverter.ToUInt16(new byte[] { 0xE2, 0xFF }, 0);
        private static readonly UInt16 PART_MARK_HEAD_SIMPLE = BitConverter.ToUInt16(new byte[] { 0xE3, 0xFF }, 0);
        private static readonly UInt16 PART_MARK_BINARY_RECORD = BitConverter.ToUInt16(new byte[] { 0xD4, 0xFF }, 0);
        private static readonly UInt16 PART_MARK_BINARY_STOP_DEV = BitConverter.ToUInt16(new byte[] { 0xD5, 0xFF }, 0);
        private static readonly UInt16 PART_MARK_BINARY_STOP_COMP = BitConverter.ToUInt16(new byte[] { 0xD6, 0xFF }, 0);
        private static readonly UInt16 PART_MARK_BINARY_STOP_FIRM = BitConverter.ToUInt16(new byte[] { 0xD7, 0xFF }, 0);
        private static readonly UInt16 PART_MARK_BINARY_FAIL_SEND = BitConverter.ToUInt16(new byte[] { 0xD8, 0xFF }, 0);
        private static readonly UInt16 PART_MARK_ANALOG_RECORD = BitConverter.ToUInt16(new byte[] { 0xC1, 0xFF }, 0);
        private static readonly UInt16 PART_MARK_ALARM_STOP_DEV = BitConverter.ToUInt16(new byte[] { 0xB4, 0xFF }, 0);
        private static readonly UInt16 PART_MARK_ALARM_STOP_COMP = BitConverter.ToUInt16(new byte[] { 0xB5, 0xFF }, 0);
        /// <summary>
        /// A record position whose first four bytes all equal 0xFF ends the data on a page.
        /// CreatePageIndexes also skips any page that starts with this mark.
        /// </summary>
        private static readonly UInt32 FULL_MARK_RECORD_END = BitConverter.ToUInt32(new byte[] { 0xFF, 0xFF, 0xFF, 0xFF }, 0);

        /// <summary>
        /// CreatePageIndexes reports and skips a page whose byte at offset 2 equals this value.
        /// </summary>
        private const Byte ID_BYTE_EMPTY_PAGE = 0x00;

        /// <summary>
        /// Decode rejects any rawConfig whose length differs from this, through RawConfigSize. An
        /// extended head copies its 256 global bytes to offset SIZE_RAW_INFO and its 1024 channel
        /// bytes to offset 768 of the same buffer.
        /// </summary>
        private const Int32 SIZE_RAW_CONFIG = 64 * 1024 + 512; // iConfigSize
        private const Int32 SIZE_RAW_INFO = 512;
        /// <summary>
        /// Every page has this fixed size. DecodePage sets rawDataTail to the page start plus this
        /// value, and CreatePageIndexes steps through rawData in units of it.
        /// </summary>
        private const Int32 SIZE_RECORD_PAGE = 4096; // iPageSize
        /// <summary>
        /// The extended head has 12 head bytes, 4 more bytes, then 256 bytes of global config and
        /// 1024 bytes of channel config, 1296 bytes in all. DecodeExtendedHead advances
        /// rawDataIndex by this total.
        /// </summary>
        private const Int32 SIZE_HEAD_EXTEND = 12 + 4 + 256 + 1024; // iHeadSizeEx
        /// <summary>
        /// The simple head is 24 bytes long and DecodeSimpleHead advances by that much. Decode also
        /// uses it as the offset and stride of the display values in the device info block.
        /// </summary>
        private const Int32 SIZE_HEAD_SIMPLE = 12 + 4 + 4 + 2 + 2; // iHeadSizeL
        /// <summary>
        /// Binary, modem-failure and mute records are each 12 bytes: status word, mark, four bytes
        /// of date/time, then four bytes whose meaning depends on the record kind.
        /// </summary>
        private const Int32 SIZE_BINARY_RECORD = 4 + 4 + 2 + 2; // iBinarySizeL
        private const Int32 SIZE_MUTE_RECORD = 4 + 4 + 2 + 2; // iMuteSizeL
        private const Int32 SIZE_FULL_MARK = 4;
        private const Int32 SIZE_DATE_TIME = 4;
        /// <summary>
        /// One analog value takes 4 bytes. A channel recorded in average mode stores value, minimum
        /// and maximum, so 12 bytes.
        /// </summary>
        private const Int32 SIZE_ANALOG_VALUE = 4;

        /// <summary>
        /// These offsets overlap on purpose. Bytes 0-3 of a page are tested as the full end mark,
        /// bytes 0-1 are the sort key in CreatePageIndexes, and bytes 2-3 hold the head mark.
        /// </summary>
        private const Int32 POS_HEAD_FULL_MARK = 0;
        private const Int32 POS_HEAD_PART_MARK = 2;
        private const Int32 POS_HEAD_PAGE_NUMBER = 0;
        private const Int32 POS_HEAD_DATE_TIME = 4;
        private const Int32 POS_HEAD_ALARM1 = 8;
        private const Int32 POS_HEAD_ALARM2 = 9;
        private const Int32 POS_HEAD_STATUS_WORD = 10;
        private const Int32 POS_HEAD_CONFIG_NUMBER = 12;
        private const Int32 POS_HEAD_INTERVAL = 13;
        private const Int32 POS_HEAD_Z_CHANN = 14;
        private const Int32 POS_HEAD_REC_MODE = 15;

        /// <summary>
        /// The global config block starts right after the 16 head bytes. The channel config starts
        /// 128*2 = 256 bytes later, so the two blocks are contiguous in the head.
        /// </summary>
        private const Int32 POS_HEAD_CONFIG = 16;

        private const Int32 POS_HEAD_GLOBAL_CONFIG = 16;

        //128*2
        private const Int32 POS_HEAD_CHANNEL_CONFIG = 16 + 128 * 2;

        /// <summary>
        /// The page-type byte sits at different offsets in the two head kinds. Its low bit being
        /// clear sets pageTerminated, which makes the head emit full samples instead of on-change
        /// ones.
        /// </summary>
        private const Int32 POS_SHEAD_PAGE_TYPE = 17;

        private const Int32 POS_EHEAD_PAGE_TYPE = 13;

        /// <summary>
        /// Inside a data record, bytes 0-3 double as the end mark and bytes 2-3 as the record mark.
        /// The status word shares bytes 0-1 with the end mark.
        /// </summary>
        private const Int32 POS_DATA_FULL_MARK = 0;
        private const Int32 POS_DATA_PART_MARK = 2;
        private const Int32 POS_DATA_STATUS_WORD = 0;
        private const Int32 POS_DATA_DATE_TIME = 4;
        private const Int32 POS_ANALOG_VALUES = 8;

        /// <summary>
        /// Bytes 8-11 of a binary record hold the two alarm bytes for ordinary and stop records.
        /// For a modem-failure record they hold modem status and state bytes, so both sets of names
        /// share these offsets.
        /// </summary>
        private const Int32 POS_BINARY_ALARM1 = 8;
        private const Int32 POS_BINARY_ALARM2 = 9;
        private const Int32 POS_BINARY_MODEM_STATUS_H = 8;
        private const Int32 POS_BINARY_MODEM_STATUS_L = 9;
        private const Int32 POS_BINARY_MODEM_STATE = 10;
        private const Int32 POS_BINARY_MODEM_INDEX = 11;

        /// <summary>
        /// A mute record carries the previous status word in bytes 10-11, beside the current one in
        /// bytes 0-1.
        /// </summary>
        private const Int32 POS_MUTE_OLD_STATUS_WORD = 10;

        /// <summary>
        /// These pseudo numbers also key lastAddedSampleTimes, so FixDateTimeForNewSample tracks
        /// alarm and modem sample times apart from real channels.
        /// </summary>
        private const Int32 ALARM_CHANNEL_PHYSICAL_NUMBER = 9;//* Pseudo channel for device alarms (ALARM_CHANNEL_PHYSICAL_NUMBER = 9) */
        private const Int32 ALARM_CHANNEL_SW_NUMBER = 10;//* Pseudo channel for status word alarm(ALARM_CHANNEL_SW_NUMBER = 10) */
        private const Int32 MODEM_CHANNEL_PHYSICAL_NUMBER = 11;//* Pseudo channel for modem errors (MODEM_CHANNEL_PHYSICAL_NUMBER = 11) */

        /// <summary>
        /// The index is an interval code taken from the simple head or from the config. For
        /// example, code 7 gives 120 seconds and code 19 gives 86400. RecordIntervalToSeconds
        /// returns 0 for any code of 20 or more.
        /// </summary>
        private static readonly Int32[] RECORD_INTERVAL_SECONDS = new int[] { 1, 2, 5, 10, 15, 30, 60, 2 * 60, 5 * 60, 10 * 60, 15 * 60, 30 * 60, 60 * 60, 2 * 60 * 60, 3 * 60 * 60, 4 * 60 * 60, 6 * 60 * 60, 8 * 60 * 60, 12 * 60 * 60, 24 * 60 * 60 };

        /// <summary>
        /// These are the status word bits that hold the current state of binary inputs 1 to 4.
        /// DecodeBinarySamples picks one of them from the config channel type.
        /// </summary>
        private const UInt16 SW_BIT_BINARY_INPUT_1 = 1; // swCBINPUT10 = 1,
        private const UInt16 SW_BIT_BINARY_INPUT_2 = 2; // swCBINPUT20 = 2,
        private const UInt16 SW_BIT_BINARY_INPUT_3 = 4; // swCBINPUT30 = 4,
        private const UInt16 SW_BIT_BINARY_INPUT_4 = 8; // swCBINPUT40 = 8
        /// <summary>
        /// The constructor wraps the firmware bytes here. CreateNewConfig passes this object to the
        /// config builder, and AddNewAnalogChannels reads its first two Data bytes.
        /// </summary>
        private Melvitia.Types.FirmwareMelvitiaType firmware;

        
        #endregion

        #region Fields

        /// <summary>
        /// When set, Decode also parses rawDevInfo and the record information after the samples are
        /// decoded.
        /// </summary>
        protected Boolean decodeDevInfoRequested;
        protected Byte[] rawDevInfo;
        /// <summary>
        /// These hold the alarm bytes and status word of the most recent head or record. The next
        /// head or record compares against them to decide which alarm and binary samples to emit,
        /// then overwrites them.
        /// </summary>
        private UInt16 lastAlarms1;
        private UInt16 lastAlarms2;
        private UInt16 lastStatusWord;
        /// <summary>
        /// This is the config number from the previous head. A different number in an extended head
        /// forces the config, device and channels to be rebuilt.
        /// </summary>
        private Byte lastConfigNumber;
        /// <summary>
        /// This is the configuration currently in force. CreateNewConfig replaces it, and every
        /// channel builder and flag computation reads it, so CreateNewConfig must run before them.
        /// </summary>
        private ConfigurationULogger lastConfig;
        /// <summary>
        /// These are the pseudo channels added with the newest device. Alarm and modem samples take
        /// their ChannelId from them.
        /// </summary>
        private EventChannel lastAddedAlarmChannel;
        private ModemChannel lastAddedModemChannel;
        /// <summary>
        /// Bit n-1 is set when channel number n has at least one enabled alarm. Alarm bits of other
        /// channels are masked out both when detecting changes and when setting per-sample alarm
        /// states.
        /// </summary>
        private UInt16 lastEnableAlarmsFlags;

        /// <summary>
        /// The binary channels of the current config occupy RecordData.Channels from index to
        /// index+count. The flags field holds bit n-1 for each channel number n.
        /// </summary>
        private Int32 lastAddedBinaryChannelsCount;
        private Int32 lastAddedBinaryChannelsIndex;
        private UInt16 lastAddedBinaryChannelsFlags;

        /// <summary>
        /// The analog channels of the current config use the same range scheme. The computed
        /// channels are appended after this range and are not counted in it.
        /// </summary>
        private Int32 lastAddedAnalogChannelsCount;
        private Int32 lastAddedAnalogChannelsIndex;
        private UInt16 lastAddedAnalogChannelsFlags;

        /// <summary>
        /// These record which channels' values each analog data block carries and how many there
        /// are. DecodeAnalogSamples reads exactly count values, each of them 4 or 12 bytes.
        /// </summary>
        private Int32 lastPageAnalogChannelsCount;
        private UInt16 lastPageAnalogChannelsFlags;

        /// <summary>
        /// A clear enable bit makes the channel's next sample non-interrupted. A set forced bit
        /// marks its next sample interrupted. Forced bits are set for newly appearing channels and
        /// by stop records, and they are cleared once the channel receives a sample.
        /// </summary>
        private UInt16 lastAnalogEnableInterruptFlags;
        private UInt16 lastAnalogForcedInterruptFlags;

        /// <summary>
        /// This is the range in RecordData.Samples of the measured analog samples from the latest
        /// data block. The next block looks up each channel's previous sample here, and
        /// FixLastAnalogSamplesAlarms rewrites alarm states within it.
        /// </summary>
        private Int32 lastAddedAnalogSamplesCount;
        private Int32 lastAddedAnalogSamplesIndex;

        /// <summary>
        /// These hold the physical numbers of the first recording temperature, relative humidity
        /// and pressure channels in the current config, or Int32.MinValue when there is none. They
        /// choose the inputs for computed quantities.
        /// </summary>
        private Int32 lastPhysicalNumberOfChannel_T;
        private Int32 lastPhysicalNumberOfChannel_RH;
        private Int32 lastPhysicalNumberOfChannel_P;

        /// <summary>
        /// These are the ids of the computed channels of the current config, or -1 when a channel
        /// was not created.
        /// </summary>
        private Int32 lastChannelId_AH;
        private Int32 lastChannelId_SH;
        private Int32 lastChannelId_MR;
        private Int32 lastChannelId_SE;
        private Int32 lastChannelId_HI;

        //AH of RH [%] and T [°C]
        //SH of RH [%], T [°C] and PA [Pa]
        //MR of RH [%], T [°C] and PA [Pa]
        //SE of RH [%], T [°C] and PA [Pa]
        //HI of RH [%] and T [°C]
        private HashSet<ComputedQuantitiesEnum> computedQuantities;

        /// <summary>
        /// Quantities.Calculations.CalcAbsHum and the other calculation methods are passed in this
        /// shape. Pressure is a plain double in Pa, already set by AdjustPressure.
        /// </summary>
        private delegate FloatAndState CalcDelegate(FloatAndState temp, FloatAndState relHum, double pressure);

        /// <summary>
        /// This value replaces any converted or computed value whose inputs are not valid, and it
        /// carries the FloatInvalidValue state. The same instance is assigned wherever it is used.
        /// </summary>
        FloatAndStateCommon COMP_VALUE_ERROR = new FloatAndStateCommon(21f, FloatStateEnum.FloatInvalidValue);

        #endregion

        #region SimpleDecode

        /// <summary>
        /// Collects the offsets of usable pages into pageIndexes and reports every other page. A
        /// page is kept when it is neither empty nor end-marked and its head mark is simple or
        /// extended.
        /// </summary>
        private void CreatePageIndexes()
        {
            pageIndexes.Clear();

            // A partial trailing page is reported and not scanned. For example, 10000 bytes leave
            // a remainder of 1808, so the scan limit is 8192 and only offsets 0 and 4096 are
            // examined.
            var rawDataPagesTail = rawData.Length % SIZE_RECORD_PAGE;

            if (rawDataPagesTail == 0)
            {
                rawDataPagesTail = rawData.Length;
            }
            else
            {
                rawDataPagesTail = rawData.Length - rawDataPagesTail;
                ErrorReports.Add(new ErrorReport(rawDataPagesTail, ErrorCodes.RawDataLengthIsNotMultipleOfPage));
            }

            var pageOffset = 0;
            while (pageOffset < rawDataPagesTail)
            {
                var fullMark = BitConverter.ToUInt32(rawData, pageOffset);
                // A page counts as unmarked when its byte at offset 2 is zero or its first four
                // bytes form the end mark.
                if (rawData[pageOffset + POS_HEAD_PART_MARK] != ID_BYTE_EMPTY_PAGE && fullMark != FULL_MARK_RECORD_END)
                {
                    var partMark = BitConverter.ToUInt16(rawData, pageOffset + POS_HEAD_PART_MARK);

                    if (partMark == PART_MARK_HEAD_SIMPLE || partMark == PART_MARK_HEAD_EXTEND)
                    {
                        pageIndexes.Add(pageOffset);
                    }
                    else
                    {
                        ErrorReports.Add(new ErrorReport(pageOffset, ErrorCodes.PageIsMarkedAsValidButHasInvalidHeadType));
                    }
                }
                else
                {
                    ErrorReports.Add(new ErrorReport(pageOffset, ErrorCodes.PageIsNotMarkedAsValidAndWasIgnored));
                }
                pageOffset = pageOffset + SIZE_RECORD_PAGE;
            }

            // Pages are decoded in order of the value built from bytes 0-1 (low byte first,
            // whatever the platform), not in memory order. List.Sort is not stable, so pages with
            // equal keys may come out in any order.
            pageIndexes.Sort(delegate (int x, int y)
            {
                var valueX = rawData[x] + 256 * rawData[x + 1];
                var valueY = rawData[y] + 256 * rawData[y + 1];
                return valueX.CompareTo(valueY);
            });
        }

        /// <summary>
        /// Decodes rawConfig from offset 0 into a new ConfigurationULogger. If the decode fails, an
        /// error is reported and decoding goes on with the new object as the builder left it.
        /// </summary>
        private void CreateNewConfig()
        {
            lastConfig = new ConfigurationULogger();
            ConfigurationBuilderError error;
            var builder = new ConfigurationBuilderULogger(null, ConfigurationBuilderULogger.ConfId_WhoEncodedEnum.Unknown);
            if (!builder.Decode(rawConfig, 0, lastConfig, this.firmware, out error))
                ErrorReports.Add(new ErrorReport(rawDataIndex, ErrorCodes.DecodingConfigIsNotULogger));
        }

        /// <summary>
        /// Ids are sequential: the next id is the last element's id plus one, or 1 for an empty
        /// list. This depends on devices only ever being appended.
        /// </summary>
        private Int32 GetLastDeviceId()
        {
            var count = RecordData.Devices.Count;
            return count <= 0 ? 0 : RecordData.Devices[count - 1].Id;
        }

        /// <summary>
        /// Channel ids follow the same rule and run across all devices, so each id is unique within
        /// RecordData.Channels.
        /// </summary>
        private Int32 GetLastChannelId()
        {
            var count = RecordData.Channels.Count;
            return count <= 0 ? 0 : RecordData.Channels[count - 1].Id;
        }

        /// <summary>
        /// Rebuilds the enabled-alarm mask from lastConfig. For example, channel 3 with any enabled
        /// alarm sets bit 2, which is 0x0004, and a channel with several enabled alarms sets the
        /// same single bit.
        /// </summary>
        private void UpdateEnableAlarmsFlags()
        {
            lastEnableAlarmsFlags = 0;
            foreach (ChannelULogger channel in lastConfig.Channels)
            {
                UInt16 flag = (UInt16)(1 << (channel.Number - 1));

                foreach (AlarmULogger alarm in channel.Alarms)
                {
                    if (alarm.Enabled)
                    {
                        lastEnableAlarmsFlags |= flag;
                    }
                }
            }
        }

        /// <summary>
        /// Builds a Device from a configuration and leaves its Id unset for the caller. The serial
        /// number is converted with ToBCDInt.
        /// </summary>
        public static Device CreateDevice(ConfigurationULogger config)
        {
            return new Device
            {
                Type = DevType.ULogger,
                KindActual = config.DevKind,
                KindUnique = config.Kind,
                SerialNumber = config.SerialNumber.ToBCDInt(),
                ModelName = config.Model,
                Description = config.DeviceDescription,
                Config = config
            };
        }

        /// <summary>
        /// The channels added afterwards take their DeviceId from GetLastDeviceId. AddNewDevice
        /// must therefore run before the channel builders, or the channels would attach to the
        /// previous device.
        /// </summary>
        private void AddNewDevice()
        {
            var device = CreateDevice(lastConfig);
            device.Id = GetLastDeviceId() + 1;
            RecordData.Devices.Add(device);
        }

        /// <summary>
        /// The alarm pseudo channel gets physical number 9 and no input (-1). It is kept in
        /// lastAddedAlarmChannel so alarm samples can refer to it.
        /// </summary>
        private void AddNewAlarmChannel()
        {
            lastAddedAlarmChannel = new EventChannel();
            lastAddedAlarmChannel.Id = GetLastChannelId() + 1;
            lastAddedAlarmChannel.DeviceId = GetLastDeviceId();
            lastAddedAlarmChannel.DeviceType = DevType.ULogger;
            lastAddedAlarmChannel.PhysicalNumber = ALARM_CHANNEL_PHYSICAL_NUMBER;
            lastAddedAlarmChannel.InputNumber = -1;
            lastAddedAlarmChannel.Description = StrLocal.FixRecordCodecsAlarmChannel;
            RecordData.Channels.Add(lastAddedAlarmChannel);
        }

        /// <summary>
        /// The modem pseudo channel mirrors the alarm channel, with physical number 11.
        /// Modem-failure samples refer to it through lastAddedModemChannel.
        /// </summary>
        private void AddNewModemChannel()
        {
            lastAddedModemChannel = new ModemChannel();
            lastAddedModemChannel.Id = GetLastChannelId() + 1;
            lastAddedModemChannel.DeviceId = GetLastDeviceId();
            lastAddedModemChannel.DeviceType = DevType.ULogger;
            lastAddedModemChannel.PhysicalNumber = MODEM_CHANNEL_PHYSICAL_NUMBER;
            lastAddedModemChannel.InputNumber = -1;
            lastAddedModemChannel.Description = StrLocal.FixRecordCodecsModemChannel;
            RecordData.Channels.Add(lastAddedModemChannel);
        }

        /// <summary>
        /// Throws InvalidOperationException for a non-binary config channel. When the config has no
        /// state titles for the channel number, it returns false, but channel is already created
        /// with its titles left unset.
        /// </summary>
        public static Boolean CreateBinaryChannel(
            ConfigurationULogger config,
            ChannelULogger configChannel,
            out BinaryChannel channel)
        {
            if (!configChannel.IsBinar)
            {
                throw new InvalidOperationException(StrConst.FixExceptionBinaryChannelExpected);
            }

            var channelNumber = configChannel.Number;

            channel = new BinaryChannel();
            channel.PhysicalNumber = channelNumber;
            channel.InputNumber = configChannel.InputNumber;
            channel.Description = String.Empty;
            channel.SignalName = configChannel.Description;

            string stateL;
            string stateH;

            // The config yields the high and low state titles by channel number, in the out order
            // high then low.
            if (!config.GetChannelBinaryDescription((byte)channelNumber, out stateH, out stateL))
            {
                return false;
            }

            channel.StateLTitle = stateL;
            channel.StateHTitle = stateH;

            return true;
        }

        /// <summary>
        /// Throws InvalidOperationException for a binary config channel. The quantity name, unit
        /// and decimals come from the config channel, and IsAverage comes from the caller's record
        /// mode.
        /// </summary>
        public static AnalogChannel CreateAnalogChannel(
            Boolean analogAverage,
            ConfigurationULogger config,
            ChannelULogger configChannel)
        {
            if (configChannel.IsBinar)
            {
                throw new InvalidOperationException(StrConst.FixExceptionAnalogChannelExpected);
            }

            return new AnalogChannel
            {
                PhysicalNumber = configChannel.Number,
                InputNumber = configChannel.InputNumber,
                Description = String.Empty,
                IsComputed = false,
                IsAverage = analogAverage,
                QuantityName = configChannel.Description,
                QuantityUnit = configChannel.PhysicalUnit,
                QuantityDecs = configChannel.Decimals
            };
        }

        /// <summary>
        /// Appends one BinaryChannel for each recording binary channel, in config order. It records
        /// where the run starts and how many channels it holds, so DecodeBinarySamples walks
        /// exactly this run.
        /// </summary>
        private void AddNewBinaryChannels()
        {
            lastAddedBinaryChannelsFlags = 0;
            lastAddedBinaryChannelsCount = 0;
            lastAddedBinaryChannelsIndex = RecordData.Channels.Count;
            foreach (ChannelULogger configChannel in lastConfig.Channels)
            {
                if (configChannel.Recording && configChannel.IsBinar)
                {
                    BinaryChannel channel;
                    // A failed title lookup is reported, and the channel is still added.
                    if (!CreateBinaryChannel(lastConfig, configChannel, out channel))
                    {
                        ErrorReports.Add(new ErrorReport(rawDataIndex, ErrorCodes.AnalogChannelConfigNotFound));
                    }

                    channel.Id = GetLastChannelId() + 1;
                    channel.DeviceId = GetLastDeviceId();
                    channel.DeviceType = DevType.ULogger;
                    RecordData.Channels.Add(channel);

                    UInt16 flag = (UInt16)(1 << (configChannel.Number - 1));
                    lastAddedBinaryChannelsFlags |= flag;
                    lastAddedBinaryChannelsCount++;
                }
            }
        }

        /// <summary>
        /// Appends the recording analog channels, then computed channels when both a temperature
        /// and a relative humidity channel exist. Channels that were absent from the previous
        /// config get forced-interrupt bits.
        /// </summary>
        private void AddNewAnalogChannels(Boolean analogAverage)
        {
            //Reset pro initialisation calculated quantities
            lastPhysicalNumberOfChannel_T = Int32.MinValue;
            lastPhysicalNumberOfChannel_RH = Int32.MinValue;
            lastPhysicalNumberOfChannel_P = Int32.MinValue;
            var oldFlags = lastAddedAnalogChannelsFlags;
            lastAddedAnalogChannelsFlags = 0;
            lastAddedAnalogChannelsCount = 0;
            lastAddedAnalogChannelsIndex = RecordData.Channels.Count;
            foreach (ChannelULogger configChannel in lastConfig.Channels)
            {
                // When firmware Data[0] is nonzero, or it is zero and Data[1] is at least 96, a
                // channel must also have Measuring set. Below that, the Measuring flag is not
                // checked.
                var checkMeasure = (firmware.Data[0] > 0 || (firmware.Data[0] == 0 && firmware.Data[1] >= 96)) ? configChannel.Measuring : true;

                if (configChannel.Recording && checkMeasure && !configChannel.IsBinar)
                {
                    // The Int32.MinValue check keeps only the first channel of each kind, so with
                    // two temperature channels the lower-listed one is used for computations.
                    if (lastPhysicalNumberOfChannel_T == Int32.MinValue && ConfUtils.IsULoggerTemperatureChannel(configChannel.Type)) lastPhysicalNumberOfChannel_T = configChannel.Number;
                    if (lastPhysicalNumberOfChannel_RH == Int32.MinValue && ConfUtils.IsULoggerRHChannel(configChannel.Type)) lastPhysicalNumberOfChannel_RH = configChannel.Number;
                    if (lastPhysicalNumberOfChannel_P == Int32.MinValue && ConfUtils.IsULoggerPressureChannel(configChannel.Type)) lastPhysicalNumberOfChannel_P = configChannel.Number;

                    var channel = CreateAnalogChannel(analogAverage, lastConfig, configChannel);
                    channel.Id = GetLastChannelId() + 1;
                    channel.DeviceId = GetLastDeviceId();
                    channel.DeviceType = DevType.ULogger;
                    RecordData.Channels.Add(channel);

                    UInt16 flag = (UInt16)(1 << (configChannel.Number - 1));
                    lastAddedAnalogChannelsFlags |= flag;
                    lastAddedAnalogChannelsCount++;
                }
            }

            // Only newly appearing bits are forced. For example, old flags 0x0003 and new flags
            // 0x0007 add 0x0004, so channel 3's first sample is marked interrupted. Bits of
            // channels present in both configs keep their state.
            lastAnalogForcedInterruptFlags |= (UInt16)(~oldFlags & lastAddedAnalogChannelsFlags);

            lastChannelId_AH = -1;
            lastChannelId_SH = -1;
            lastChannelId_MR = -1;
            lastChannelId_SE = -1;
            lastChannelId_HI = -1;

            //Computed quantities need both a temperature and a relative humidity channel
            if (lastPhysicalNumberOfChannel_T >= 0 && lastPhysicalNumberOfChannel_RH >= 0)
            {
                // Pressure is optional here; without a pressure channel, AdjustPressure later
                // supplies the configured default.
                AnalogChannel channel;

                // Each computed channel is created only if its kind is in computedQuantities, with
                // physical number 10 and no input. Its id is stored so DecodeAnalogSamples can
                // attach the computed samples.
                if (computedQuantities.Contains(ComputedQuantitiesEnum.AbsHumidityComputedQuantityType))
                {
                    channel = new AnalogChannel();
                    channel.PhysicalNumber = 10;
                    channel.InputNumber = -1;
                    channel.Description = string.Empty;
                    channel.IsComputed = false;
                    channel.IsAverage = analogAverage;
                    channel.QuantityName = Melvitia.Configuration.Types.Resources.StrLocal.AbsoluteHumidityStr;
                    channel.QuantityUnit = "g/m3";
                    channel.QuantityDecs = 1;
                    channel.Id = GetLastChannelId() + 1;
                    channel.DeviceId = GetLastDeviceId();
                    channel.DeviceType = DevType.ULogger;
                    lastChannelId_AH = channel.Id;
                    RecordData.Channels.Add(channel);
                }

                if (computedQuantities.Contains(ComputedQuantitiesEnum.SpecHumidityComputedQuantityType))
                {
                    channel = new AnalogChannel();
                    channel.PhysicalNumber = 10;
                    channel.InputNumber = -1;
                    channel.Description = string.Empty;
                    channel.IsComputed = false;
                    channel.IsAverage = analogAverage;
                    channel.QuantityName = Melvitia.Configuration.Types.Resources.StrLocal.SpecificHumidityStr;
                    channel.QuantityUnit = "g/Kg";
                    channel.QuantityDecs = 1;
                    channel.Id = GetLastChannelId() + 1;
                    channel.DeviceId = GetLastDeviceId();
                    channel.DeviceType = DevType.ULogger;
                    lastChannelId_SH = channel.Id;
                    RecordData.Channels.Add(channel);
                }

                if (computedQuantities.Contains(ComputedQuantitiesEnum.MixRatioComputedQuantityType))
                {
                    channel = new AnalogChannel();
                    channel.PhysicalNumber = 10;
                    channel.InputNumber = -1;
                    channel.Description = string.Empty;
                    channel.IsComputed = false;
                    channel.IsAverage = analogAverage;
                    channel.QuantityName = Melvitia.Configuration.Types.Resources.StrLocal.MixRatioStr;
                    channel.QuantityUnit = "g/Kg";
                    channel.QuantityDecs = 1;
                    channel.Id = GetLastChannelId() + 1;
                    channel.DeviceId = GetLastDeviceId();
                    channel.DeviceType = DevType.ULogger;
                    lastChannelId_MR = channel.Id;
                    RecordData.Channels.Add(channel);
                }

                if (computedQuantities.Contains(ComputedQuantitiesEnum.SpecEnthalpyComputedQuantityType))
                {
                    channel = new AnalogChannel();
                    channel.PhysicalNumber = 10;
                    channel.InputNumber = -1;
                    channel.Description = string.Empty;
                    channel.IsComputed = false;
                    channel.IsAverage = analogAverage;
                    channel.QuantityName = Melvitia.Configuration.Types.Resources.StrLocal.SpecificEnthalpyStr;
                    channel.QuantityUnit = "kJ/kg";
                    channel.QuantityDecs = 1;
                    channel.Id = GetLastChannelId() + 1;
                    channel.DeviceId = GetLastDeviceId();
                    channel.DeviceType = DevType.ULogger;
                    lastChannelId_SE = channel.Id;
                    RecordData.Channels.Add(channel);
                }

                if (computedQuantities.Contains(ComputedQuantitiesEnum.HumIndexComputedQuantityType))
                {
                    channel = new AnalogChannel();
                    channel.PhysicalNumber = 10;
                    channel.InputNumber = -1;
                    channel.Description = string.Empty;
                    channel.IsComputed = false;
                    channel.IsAverage = analogAverage;
                    channel.QuantityName = Melvitia.Configuration.Types.Resources.StrLocal.HumidexStr;
                    channel.QuantityUnit = "°C";
                    channel.QuantityDecs = 1;
                    channel.Id = GetLastChannelId() + 1;
                    channel.DeviceId = GetLastDeviceId();
                    channel.DeviceType = DevType.ULogger;
                    lastChannelId_HI = channel.Id;
                    RecordData.Channels.Add(channel);
                }
            }
        }

        /// <summary>
        /// Maps an interval code through RECORD_INTERVAL_SECONDS, giving 0 for codes past the
        /// table. A zero interval leaves the time unchanged from one analog block to the next.
        /// </summary>
        private Int32 RecordIntervalToSeconds(Byte recordInterval)
        {
            if (recordInterval < RECORD_INTERVAL_SECONDS.Length)
            {
                return RECORD_INTERVAL_SECONDS[recordInterval];
            }
            return 0;
        }

        /// <summary>
        /// Compares length bytes starting at the two offsets. It returns true when length is zero
        /// or negative, and it throws if either range runs past its array.
        /// </summary>
        private static Boolean CompareArrays(Byte[] a, Int32 aIndex, Byte[] b, Int32 bIndex, Int32 length)
        {
            while (length-- > 0)
            {
                if (a[aIndex++] != b[bIndex++])
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Reads a simple head at rawDataIndex. The interval, average mode and channel flags come
        /// from the head bytes themselves. The config, device and channels are built only for the
        /// first page, because this head carries no config of its own.
        /// </summary>
        private void DecodeSimpleHead(
            Boolean pageFirst,
            out DateTime dateTime,
            out int intervalSeconds,
            out Boolean analogAverage,
            out Boolean fixedRecord)
        {
            var configNumber = rawData[rawDataIndex + POS_HEAD_CONFIG_NUMBER];
            dateTime = DateTimeConverts.BytesToDateTime(rawData, rawDataIndex + POS_HEAD_DATE_TIME);
            var alarms1 = (UInt16)rawData[rawDataIndex + POS_HEAD_ALARM1];
            var alarms2 = (UInt16)rawData[rawDataIndex + POS_HEAD_ALARM2];
            // The status word is read low byte first: bytes 0x34, 0x12 give 0x1234.
            var statusWord = (UInt16)(rawData[rawDataIndex + POS_HEAD_STATUS_WORD] + (256 * rawData[rawDataIndex + POS_HEAD_STATUS_WORD + 1]));
            var pageType = rawData[rawDataIndex + POS_SHEAD_PAGE_TYPE];
            var pageTerminated = (pageType & 0x01) == 0;
            intervalSeconds = RecordIntervalToSeconds(rawData[rawDataIndex + POS_HEAD_INTERVAL]);
            // Both record modes come from masked comparisons on the same record-mode byte.
            analogAverage = (rawData[rawDataIndex + POS_HEAD_REC_MODE] & 0x16) == 0x12;
            fixedRecord = (rawData[rawDataIndex + POS_HEAD_REC_MODE] & 0x06) == 0x02;
            // This byte lists the channels whose values follow in each data block. For example,
            // 0x05 means channels 1 and 3, and CountBits then gives the number of values read per
            // block.
            lastPageAnalogChannelsFlags = rawData[rawDataIndex + POS_HEAD_Z_CHANN];
            lastPageAnalogChannelsCount = CountBits(lastPageAnalogChannelsFlags);

            // Order matters here: the builders read lastConfig and the last device id, and
            // UpdateEnableAlarmsFlags needs the new config.
            if (pageFirst)
            {
                CreateNewConfig();
                AddNewDevice();
                AddNewAlarmChannel();
                AddNewModemChannel();
                AddNewBinaryChannels();
                AddNewAnalogChannels(analogAverage);
                UpdateEnableAlarmsFlags();
            }

            // A mismatch is only reported, and the blocks are still read using the head's own
            // flags.
            if (lastPageAnalogChannelsFlags != lastAddedAnalogChannelsFlags)
            {
                ErrorReports.Add(new ErrorReport(rawDataIndex, ErrorCodes.UnexpectedAnalogFlagsInSimpleHead));
            }

            // After the first page, a terminated page or a stop record, every alarm and binary
            // channel gets a full sample with the head's values. Otherwise only changes against
            // the previous head's values are emitted.
            if (pageFirst || pageTerminated || lastRecordTerminated)
            {
                lastRecordTerminated = false;
                DecodeAlarmSample(false, dateTime, AlarmAction.RecOn, alarms1, alarms1, alarms2, alarms2, statusWord, statusWord);
                DecodeBinarySamples(false, true, dateTime, alarms1, alarms1, alarms2, alarms2, statusWord, statusWord);
            }
            else
            {
                DecodeAlarmSample(true, dateTime, AlarmAction.None, lastAlarms1, alarms1, lastAlarms2, alarms2, lastStatusWord, statusWord);
                DecodeBinarySamples(true, false, dateTime, lastAlarms1, alarms1, lastAlarms2, alarms2, lastStatusWord, statusWord);
            }
            // These become the baseline that the records on this page are compared against.
            lastConfigNumber = configNumber;
            lastAlarms1 = alarms1;
            lastAlarms2 = alarms2;
            lastStatusWord = statusWord;
            rawDataIndex += SIZE_HEAD_SIMPLE;
        }

        /// <summary>
        /// Reads an extended head, whose embedded config decides whether a new device and channel
        /// set starts. The interval, average mode and fixed mode come from the decoded config, not
        /// from head bytes.
        /// </summary>
        private void DecodeExtendedHead(
            Boolean pageFirst,
            out DateTime dateTime,
            out int intervalSeconds,
            out Boolean analogAverage,
            out Boolean fixedRecord)
        {
            var configNumber = rawData[rawDataIndex + POS_HEAD_CONFIG_NUMBER];
            // The 1280 bytes from head offset 16 are compared with rawConfig from offset 512. This
            // covers exactly the two ranges the copies below write, at 512 and at 768.
            var configChanged =
                pageFirst ||
                lastConfigNumber != configNumber ||
                !CompareArrays(
                    rawData, rawDataIndex + POS_HEAD_CONFIG,
                    rawConfig, SIZE_RAW_INFO,
                    256 + 1024);
            if (configChanged)
            {
                // Only these two ranges of rawConfig are replaced; its other bytes keep their
                // earlier contents when the config is decoded again.
                Array.Copy(rawData, rawDataIndex + POS_HEAD_CONFIG, rawConfig, SIZE_RAW_INFO, 256);
                Array.Copy(rawData, rawDataIndex + POS_HEAD_CHANNEL_CONFIG, rawConfig, 256 + 512, 1024);
                CreateNewConfig();
            }
            dateTime = DateTimeConverts.BytesToDateTime(rawData, rawDataIndex + POS_HEAD_DATE_TIME);
            var alarms1 = (UInt16)rawData[rawDataIndex + POS_HEAD_ALARM1];
            var alarms2 = (UInt16)rawData[rawDataIndex + POS_HEAD_ALARM2];
            var statusWord = (UInt16)(rawData[rawDataIndex + POS_HEAD_STATUS_WORD] + (256 * rawData[rawDataIndex + POS_HEAD_STATUS_WORD + 1]));
            var pageType = rawData[rawDataIndex + POS_EHEAD_PAGE_TYPE];
            var pageTerminated = (pageType & 0x01) == 0;
            intervalSeconds = RecordIntervalToSeconds((Byte)lastConfig.RecordInterval);
            analogAverage = (lastConfig.RecordMode == RecordModeEnum.RecordModeAverage);
            fixedRecord = (lastConfig.RecordType == RecordTypeULoggerEnum.RecordTypeFixed);

            if (configChanged)
            {
                AddNewDevice();
                AddNewAlarmChannel();
                AddNewModemChannel();
                AddNewBinaryChannels();
                AddNewAnalogChannels(analogAverage);
                // With an extended head, the analog set expected in data blocks is taken from the
                // config instead of from a head byte.
                lastPageAnalogChannelsFlags = lastAddedAnalogChannelsFlags;
                lastPageAnalogChannelsCount = lastAddedAnalogChannelsCount;
                UpdateEnableAlarmsFlags();
            }

            // A config change counts like a restart: the new channels get full samples rather than
            // changes against the old device's values.
            if (configChanged || pageTerminated || lastRecordTerminated)
            {
                lastRecordTerminated = false;
                DecodeAlarmSample(false, dateTime, AlarmAction.RecOn, alarms1, alarms1, alarms2, alarms2, statusWord, statusWord);
                DecodeBinarySamples(false, true, dateTime, alarms1, alarms1, alarms2, alarms2, statusWord, statusWord);
            }
            else
            {
                DecodeAlarmSample(true, dateTime, AlarmAction.None, lastAlarms1, alarms1, lastAlarms2, alarms2, lastStatusWord, statusWord);
                DecodeBinarySamples(true, false, dateTime, lastAlarms1, alarms1, lastAlarms2, alarms2, lastStatusWord, statusWord);
            }
            lastConfigNumber = configNumber;
            lastAlarms1 = alarms1;
            lastAlarms2 = alarms2;
            lastStatusWord = statusWord;
            rawDataIndex += SIZE_HEAD_EXTEND;
        }

        //Korekce času pro řadu stejných časů/M - když se na deviatého vrátí čas stejný jako desátého nebo aspoň blízký (v rámci 100ms), 
        //tak nastavit čas u tohoto záznamu na o 100ms vyšší čas desátého - jen u binárních a alarm (bacha na změny)
        //když se čas vrací pouze o více než 100ms, tak korekci nedělat, protože desátý bude stejně co nejdřív přepsán deviatým
        private Boolean FixDateTimeForNewSample(Int32 channelNumber, ref DateTime dateTime)
        {
            // ValidTime holds the last device time seen for this channel and RealTime the last
            // time actually stored. A repeated time is shifted 100 ms past RealTime, so ten
            // samples at 12:00:00 are stored at .000 to .900. The eleventh finds a Milliseconds
            // gap of 900 and is dropped and reported. Any other time, earlier or later, resets
            // both fields.
            var histo = lastAddedSampleTimes[channelNumber];
            if (dateTime.Equals(histo.ValidTime))
            {
                if ((histo.RealTime - histo.ValidTime).Milliseconds >= 900)
                {
                    //'Time is lowest than already saved - 900ms tolerance --> ignore
                    ErrorReports.Add(new ErrorReport(rawDataIndex, ErrorCodes.RepetitiveSampleTimeIgnored));
                    return false;
                }
                histo.RealTime = histo.RealTime.AddMilliseconds(100);
                dateTime = histo.RealTime;
                return true;
            }
            histo.RealTime = dateTime;
            histo.ValidTime = dateTime;
            return true;
        }

        /// <summary>
        /// Adds one alarm pseudo-channel sample. In on-change mode, the alarm bytes are first
        /// masked by the enabled-alarm flags. A sample is kept only if the masked bytes differ or
        /// CompareAStateAlarmFlags finds the status word alarm flags changed.
        /// FixDateTimeForNewSample can still drop it.
        /// </summary>
        private void DecodeAlarmSample(
            Boolean onChangeOnly,
            DateTime dateTime,
            AlarmAction alarmAction,
            UInt16 oldAlarms1,
            UInt16 newAlarms1,
            UInt16 oldAlarms2,
            UInt16 newAlarms2,
            UInt16 oldStatusWord,
            UInt16 newStatusWord)
        {
            var add = true;

            if (onChangeOnly)
            {
                oldAlarms1 &= lastEnableAlarmsFlags;
                newAlarms1 &= lastEnableAlarmsFlags;
                oldAlarms2 &= lastEnableAlarmsFlags;
                newAlarms2 &= lastEnableAlarmsFlags;
                add =
                    oldAlarms1 != newAlarms1 ||
                    oldAlarms2 != newAlarms2 ||
                    !OndraProtoAStateHelper.ULogger.CompareAStateAlarmFlags(oldStatusWord, newStatusWord);
            }

            if (add)
            {
                add = FixDateTimeForNewSample(ALARM_CHANNEL_PHYSICAL_NUMBER, ref dateTime); //9.kanál(pseudokanál)

                //Nejsou přidávány samply s duplicitním (neměnným) časem
                if (add)
                {
                    var sample = new AlarmSampleULogger();
                    sample.ChannelId = lastAddedAlarmChannel.Id;
                    sample.Interrupt = false;
                    sample.DateTime = dateTime;

                    // The alarm bytes stored are masked in on-change mode and raw in full mode,
                    // because the masking only happens inside the on-change branch.
                    OndraProtoAStateHelper.ULogger.FillAlarmSampleFromAState(newStatusWord, sample);

                    sample.Alarm1States = (Byte)newAlarms1;
                    sample.Alarm2States = (Byte)newAlarms2;
                    sample.Action = alarmAction;

                    RecordData.Samples.Add(sample);
                }
            }
        }

        /// <summary>
        /// Unlike alarm samples there is no on-change test; every modem-failure record yields a
        /// sample unless its time is rejected as a repeat.
        /// </summary>
        private void DecodeModemSample(DateTime dateTime, AlarmAction alarmAction, Byte modemStatusH, Byte modemStatusL, Byte modemState, Byte modemIndex, UInt16 statusWord)
        {
            if (FixDateTimeForNewSample(MODEM_CHANNEL_PHYSICAL_NUMBER, ref dateTime))  //11.kanál(pseudokanál)
            {

                var sample = new ModemSampleULogger();
                sample.ChannelId = lastAddedModemChannel.Id;
                sample.Interrupt = false;
                sample.DateTime = dateTime;
                OndraProtoAStateHelper.ULogger.FillAlarmSampleFromAState(statusWord, sample);

                sample.Action = alarmAction;
                sample.ModemState = modemState;
                sample.ModemIndex = modemIndex;
                sample.ModemStatusH = modemStatusH;
                sample.ModemStatusL = modemStatusL;

                RecordData.Samples.Add(sample);
            }
        }

        /// <summary>
        /// Emits samples for the current binary channels. The state comes from one status word bit
        /// chosen by channel type, and the alarm bits count only where alarms are enabled. A type
        /// outside the listed ones leaves the mask at 0, so its state is always false.
        /// </summary>
        private void DecodeBinarySamples(
            Boolean onChangeOnly,
            Boolean interrupt,
            DateTime dateTime,
            UInt16 oldAlarms1,
            UInt16 newAlarms1,
            UInt16 oldAlarms2,
            UInt16 newAlarms2,
            UInt16 oldStatusWord,
            UInt16 newStatusWord)
        {
            var index = lastAddedBinaryChannelsIndex;
            var count = index + lastAddedBinaryChannelsCount;
            while (index < count)
            {
                var channel = RecordData.Channels[index];
                ++index;

                // Matches by physical number against the current config. A channel with no match,
                // or a non-binary match, is silently skipped.
                var configChannel = Enumerable.FirstOrDefault(lastConfig.Channels, ch => ch.Number == channel.PhysicalNumber);
                if (configChannel != null)
                {
                    if (configChannel.IsBinar)
                    {

                        UInt16 channelFlag = (UInt16)(1 << (channel.PhysicalNumber - 1));
                        var isWatching = ((lastEnableAlarmsFlags & channelFlag) != 0);

                        var oldAlarm1 = isWatching && ((oldAlarms1 & channelFlag) != 0);
                        var newAlarm1 = isWatching && ((newAlarms1 & channelFlag) != 0);

                        var oldAlarm2 = isWatching && ((oldAlarms2 & channelFlag) != 0);
                        var newAlarm2 = isWatching && ((newAlarms2 & channelFlag) != 0);

                        UInt16 maskBit = 0;

                        if (configChannel.Type == ChannelTypeEnum.BinaryInput1State
                            || configChannel.Type == ChannelTypeEnum.SwitchTeploDirect
                            || configChannel.Type == ChannelTypeEnum.SwitchTeploIndirect)
                        {
                            maskBit = SW_BIT_BINARY_INPUT_1;
                        }
                        else if (configChannel.Type == ChannelTypeEnum.BinaryInput2State)
                        {
                            maskBit = SW_BIT_BINARY_INPUT_2;
                        }
                        else if (configChannel.Type == ChannelTypeEnum.BinaryInput3State)
                        {
                            maskBit = SW_BIT_BINARY_INPUT_3;
                        }
                        else if (configChannel.Type == ChannelTypeEnum.BinaryInput4State)
                        {
                            maskBit = SW_BIT_BINARY_INPUT_4;
                        }

                        var oldState = ((oldStatusWord & maskBit) != 0);
                        var newState = ((newStatusWord & maskBit) != 0);

                        // In full mode every binary channel gets a sample even when nothing
                        // changed, which records the state at the start of a recording.
                        var add = onChangeOnly ?
                            oldAlarm1 != newAlarm1 ||
                            oldAlarm2 != newAlarm2 ||
                            oldState != newState
                            : true;

                        // A copy is taken per channel, so a 100 ms shift for one channel does not
                        // move the next channel's time.
                        var sampleTime = dateTime;
                        if (add && FixDateTimeForNewSample(configChannel.Number, ref sampleTime))
                        {
                            var sample = new BinarySample(true, false);
                            sample.ChannelId = channel.Id;
                            sample.Interrupt = interrupt;
                            sample.DateTime = sampleTime;
                            sample.Alarm1State = newAlarm1;
                            sample.Alarm2State = newAlarm2;
                            sample.State = newState;

                            RecordData.Samples.Add(sample);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// When the config's default temperature unit is not Celsius, replaces the local reference
        /// with a new sample converted by UnitConverter from that unit to Celsius. Invalid values
        /// become COMP_VALUE_ERROR. The sample already stored in RecordData keeps its original
        /// value.
        /// </summary>
        private void AdjustTemperature(ref AnalogSample temperature)
        {
            if (lastConfig.TemperatureUnitDefault != TemperatureUnitEnum.Celsius)
            {
                var defaultUnit = TemperatureUnitEnum.Celsius;
                var configUnit = lastConfig.TemperatureUnitDefault;

                AnalogSample setValue;

                if (temperature is AnalogAverageSample)
                {
                    setValue = new AnalogAverageSample(true, false);
                    ((AnalogAverageSample)setValue).ValueMin = ((AnalogAverageSample)temperature).ValueMin.State == FloatStateEnum.FloatValue ? new FloatAndStateCommon(UnitConverter.ConvertValue(((AnalogAverageSample)temperature).ValueMin.Value, configUnit, defaultUnit)) : COMP_VALUE_ERROR;
                    ((AnalogAverageSample)setValue).ValueMax = ((AnalogAverageSample)temperature).ValueMax.State == FloatStateEnum.FloatValue ? new FloatAndStateCommon(UnitConverter.ConvertValue(((AnalogAverageSample)temperature).ValueMax.Value, configUnit, defaultUnit)) : COMP_VALUE_ERROR;
                }
                else
                {
                    setValue = new AnalogSample(true, false);
                }

                setValue.Value = temperature.Value.State == FloatStateEnum.FloatValue ? new FloatAndStateCommon(UnitConverter.ConvertValue(temperature.Value.Value, configUnit, defaultUnit)) : COMP_VALUE_ERROR;
                setValue.ChannelId = temperature.ChannelId;
                setValue.Interrupt = temperature.Interrupt;
                setValue.DateTime = temperature.DateTime;
                setValue.Alarm1State = temperature.Alarm1State;
                setValue.Alarm2State = temperature.Alarm2State;

                temperature = setValue;
            }
        }

        //* Without a pressure sample the configured default atmospheric pressure is used.
        //* Pressure values are always converted to Pa.
        private void AdjustPressure(Boolean analogAverage, ref AnalogSample pressure)
        {
            // The alarm flag is taken from the pressure sample, or false without one. The result
            // is an average sample whenever analogAverage is set, so CreateComputedSample can use
            // its min and max. For example, a default of 1013.25 becomes 101325 Pa.
            var hasAlarms = pressure != null && pressure.HasAlarms;

            AnalogSample setValue;

            var defaultValue = (Single)(100 * lastConfig.PressureDefaultAtmospheric);//Pa

            if (analogAverage)
            {
                setValue = new AnalogAverageSample(hasAlarms, false);
                ((AnalogAverageSample)setValue).ValueMin = new FloatAndStateCommon(defaultValue);
                ((AnalogAverageSample)setValue).ValueMax = new FloatAndStateCommon(defaultValue);
            }
            else
            {
                setValue = new AnalogSample(hasAlarms, false);
            }

            setValue.Value = new FloatAndStateCommon(defaultValue);

            if (pressure != null)
            {
                var defaultUnit = PressureUnitEnum.hPa;  //V ODFS jsou hodnoty tlaku v Pa - taky se přepočítávají v MSX na preferovaný --> hodnoty v archivu - i odfs vždy v Pa
                var configUnit = ConfUtils.GetPressUnitEnumFromConfPressType(lastConfig.PressureUnit);

                if (setValue is AnalogAverageSample)
                {
                    var pr = pressure as AnalogAverageSample;
                    var spr = setValue as AnalogAverageSample;

                    if (pr.ValueMin.State == FloatStateEnum.FloatValue)
                    {
                        spr.ValueMin.Value = 100f * UnitConverter.ConvertValue(pr.ValueMin.Value, configUnit, defaultUnit);
                    }

                    if (pr.ValueMax.State == FloatStateEnum.FloatValue)
                    {
                        spr.ValueMax.Value = 100f * UnitConverter.ConvertValue(pr.ValueMax.Value, configUnit, defaultUnit);
                    }
                }

                if (pressure.Value.State == FloatStateEnum.FloatValue)
                {
                    setValue.Value.Value = 100f * UnitConverter.ConvertValue(pressure.Value.Value, configUnit, defaultUnit);
                }
            }

            pressure = setValue;
        }

        /// <summary>
        /// Uses the average form only when all three inputs are average samples. Value, min and max
        /// are each computed only when temperature and humidity at that level are valid, otherwise
        /// COMP_VALUE_ERROR; pressure validity is not tested. The result is interrupted if any
        /// input is, takes the temperature's time, and has both alarms cleared.
        /// </summary>
        private AnalogSample CreateComputedSample(
            Int32 channelId,
            CalcDelegate calcDelegate,
            AnalogSample temperature,
            AnalogSample relHumidity,
            AnalogSample pressure)
        {
            AnalogSample sample;

            if (temperature is AnalogAverageSample && relHumidity is AnalogAverageSample && pressure is AnalogAverageSample)
            {
                var averageTemperature = (AnalogAverageSample)temperature;
                var averageRelHumidity = (AnalogAverageSample)relHumidity;
                var averagePressure = (AnalogAverageSample)pressure;
                var averageSample = new AnalogAverageSample(true, false);

                averageSample.ValueMin =
                    averageTemperature.ValueMin.State == FloatStateEnum.FloatValue && averageRelHumidity.ValueMin.State == FloatStateEnum.FloatValue
                    ? calcDelegate(averageTemperature.ValueMin, averageRelHumidity.ValueMin, averagePressure.ValueMin.Value) as FloatAndStateCommon
                    : COMP_VALUE_ERROR;
                averageSample.ValueMax =
                    averageTemperature.ValueMax.State == FloatStateEnum.FloatValue && averageRelHumidity.ValueMax.State == FloatStateEnum.FloatValue
                    ? calcDelegate(averageTemperature.ValueMax, averageRelHumidity.ValueMax, averagePressure.ValueMax.Value) as FloatAndStateCommon
                    : COMP_VALUE_ERROR;

                sample = averageSample;
            }
            else
            {
                sample = new AnalogSample(true, false);
            }

            sample.Value =
                temperature.Value.State == FloatStateEnum.FloatValue && relHumidity.Value.State == FloatStateEnum.FloatValue
                ? calcDelegate(temperature.Value, relHumidity.Value, pressure.Value.Value) as FloatAndStateCommon
                : COMP_VALUE_ERROR;
            sample.ChannelId = channelId;
            sample.Interrupt = temperature.Interrupt || relHumidity.Interrupt || pressure.Interrupt;
            sample.DateTime = temperature.DateTime;
            sample.Alarm1State = false;
            sample.Alarm2State = false;

            return sample;
        }

        /// <summary>
        /// Reads one analog data block and advances dateTime by one interval. Values follow the set
        /// bits of the page flags in ascending channel order, each 4 or 12 bytes. A block too short
        /// for all its values is reported and the rest of the page is abandoned.
        /// </summary>
        private void DecodeAnalogSamples(Boolean analogAverage, ref DateTime dateTime, int intervalSeconds)
        {
            // For example, three flagged channels in average mode make 12-byte items and a 36-byte
            // block, which is accepted only if rawDataIndex is at most rawDataTail minus 36.
            var itemSize = analogAverage ? 3 * SIZE_ANALOG_VALUE : SIZE_ANALOG_VALUE;
            var tail = rawDataTail - itemSize * lastPageAnalogChannelsCount;

            if (rawDataIndex > tail)
            {
                ErrorReports.Add(new ErrorReport(rawDataIndex, ErrorCodes.AnalogSamplesAreTooShortAndWereIgnored));
                rawDataIndex = rawDataTail;
            }
            else
            {
                //Pro dopočtené hodnoty
                AnalogSample sT = null;
                AnalogSample sRH = null;
                AnalogSample sP = null;
                var channelNumber = 1;
                // Each visited bit is cleared and the loop stops when none remain. Flags 0x05
                // therefore visit channel numbers 1, 2 and 3, reading values only for 1 and 3.
                var flags = lastPageAnalogChannelsFlags;
                // The previous block's range is saved before it is overwritten, because the
                // interrupt decision below searches it.
                var oldCount = lastAddedAnalogSamplesCount;
                var oldIndex = lastAddedAnalogSamplesIndex;
                lastAddedAnalogSamplesCount = 0;
                lastAddedAnalogSamplesIndex = RecordData.Samples.Count;
                while (flags != 0)
                {
                    var channelFlag = (UInt16)(1 << (channelNumber - 1));
                    if ((flags & channelFlag) != 0)
                    {
                        // The search is limited to the measured analog channels of the current
                        // config. A flagged channel outside it has its bytes skipped, which keeps
                        // later values aligned.
                        var channelIndex = RecordData.Channels.FindIndex(
                            lastAddedAnalogChannelsIndex,
                            lastAddedAnalogChannelsCount,
                            ch => ch.PhysicalNumber == channelNumber);
                        //RecordData.Channels contains only analog channels (or binary channels)
                        //So, if I see analog value without "set" channel in RecordData.Channels,
                        //I skip value for non exist channel 
                        if (channelIndex < 0)
                        {
                            rawDataIndex += itemSize;
                        }
                        else
                        {
                            Boolean newIsInterrupt;
                            // A clear enable bit means not interrupted, and a forced bit means
                            // interrupted. Otherwise the sample is continuous only if the previous
                            // block holds this channel exactly intervalSeconds earlier. With 60 s,
                            // 10:00:00 then 10:01:00 is continuous, while 10:02:00, or no previous
                            // sample, is interrupted.
                            if ((lastAnalogEnableInterruptFlags & channelFlag) == 0)
                            {
                                newIsInterrupt = false;
                            }
                            else if ((lastAnalogForcedInterruptFlags & channelFlag) != 0)
                            {
                                newIsInterrupt = true;
                            }
                            else
                            {
                                var channelId = RecordData.Channels[channelIndex].Id;
                                var index = RecordData.Samples.FindIndex(
                                    oldIndex,
                                    oldCount,
                                    s => s.ChannelId == channelId);

                                if (index < 0)
                                {
                                    newIsInterrupt = true;
                                }
                                else
                                {
                                    newIsInterrupt = !((dateTime - RecordData.Samples[index].DateTime).TotalSeconds == intervalSeconds);
                                }
                            }

                            // Alarm states come from the last alarm bytes and apply only to
                            // channels with enabled alarms. A binary record at the same time may
                            // rewrite them through FixLastAnalogSamplesAlarms.
                            var isWatching = ((lastEnableAlarmsFlags & channelFlag) != 0);
                            var alarm1 = isWatching && ((lastAlarms1 & channelFlag) != 0);
                            var alarm2 = isWatching && ((lastAlarms2 & channelFlag) != 0);

                            AnalogSample sample;
                            if (analogAverage)
                            {
                                sample = new AnalogAverageSample(true, false);
                            }
                            else
                            {
                                sample = new AnalogSample(true, false);
                            }

                            sample.ChannelId = RecordData.Channels[channelIndex].Id;
                            sample.Interrupt = newIsInterrupt;
                            sample.DateTime = dateTime;
                            sample.Alarm1State = alarm1;
                            sample.Alarm2State = alarm2;
                            // The values are read in the order value, minimum, maximum, each from
                            // 4 bytes at rawDataIndex.
                            sample.Value = new FloatAndStateCommon(rawData, rawDataIndex);
                            rawDataIndex += SIZE_ANALOG_VALUE;
                            if (sample is AnalogAverageSample)
                            {
                                ((AnalogAverageSample)sample).ValueMin = new FloatAndStateCommon(rawData, rawDataIndex);
                                rawDataIndex += SIZE_ANALOG_VALUE;

                                ((AnalogAverageSample)sample).ValueMax = new FloatAndStateCommon(rawData, rawDataIndex);
                                rawDataIndex += SIZE_ANALOG_VALUE;
                            }

                            var channel = RecordData.Channels[channelIndex];
                            // The first sample of each input channel in this block is kept as an
                            // input for the computed quantities.
                            if (sT == null && channel.PhysicalNumber == lastPhysicalNumberOfChannel_T) sT = sample;
                            if (sRH == null && channel.PhysicalNumber == lastPhysicalNumberOfChannel_RH) sRH = sample;
                            if (sP == null && channel.PhysicalNumber == lastPhysicalNumberOfChannel_P) sP = sample;

                            RecordData.Samples.Add(sample);

                            ++lastAddedAnalogSamplesCount;
                            // Once the channel has a sample, its forced bit is cleared, so its
                            // next sample is judged by the interval check.
                            lastAnalogEnableInterruptFlags |= channelFlag;
                            lastAnalogForcedInterruptFlags &= (UInt16)~channelFlag;
                        }
                    }
                    ++channelNumber;
                    flags &= (UInt16)~channelFlag;
                }

                #region "Dopočtené hodnoty"

                // Computation needs temperature and humidity samples in this same block and at
                // least one enabled quantity. A missing pressure sample is replaced by the
                // configured default.
                if (sT != null && sRH != null && computedQuantities.Count > 0)
                {
                    //At first adjust T to °C
                    AdjustTemperature(ref sT);
                    //Set and convert standard/default pressure Pa or A and check enable alarms - on same channel Id with same alarm, signalization
                    AdjustPressure(analogAverage, ref sP);

                    if (computedQuantities.Contains(ComputedQuantitiesEnum.AbsHumidityComputedQuantityType))
                    {
                        var sample = CreateComputedSample(lastChannelId_AH, Quantities.Calculations.CalcAbsHum, sT, sRH, sP);
                        RecordData.Samples.Add(sample);
                    }
                    if (computedQuantities.Contains(ComputedQuantitiesEnum.SpecHumidityComputedQuantityType))
                    {
                        var sample = CreateComputedSample(lastChannelId_SH, Quantities.Calculations.CalcSpecHum, sT, sRH, sP);
                        RecordData.Samples.Add(sample);
                    }
                    if (computedQuantities.Contains(ComputedQuantitiesEnum.MixRatioComputedQuantityType))
                    {
                        var sample = CreateComputedSample(lastChannelId_MR, Quantities.Calculations.CalcMixRatio, sT, sRH, sP);
                        RecordData.Samples.Add(sample);
                    }
                    if (computedQuantities.Contains(ComputedQuantitiesEnum.SpecEnthalpyComputedQuantityType))
                    {
                        var sample = CreateComputedSample(lastChannelId_SE, Quantities.Calculations.CalcSpecEnth, sT, sRH, sP);
                        RecordData.Samples.Add(sample);
                    }
                    if (computedQuantities.Contains(ComputedQuantitiesEnum.HumIndexComputedQuantityType))
                    {
                        var sample = CreateComputedSample(lastChannelId_HI, Quantities.Calculations.CalcHumIndex, sT, sRH, sP);
                        RecordData.Samples.Add(sample);
                    }
                }
                #endregion
            }

            // The time advances after every block, even a rejected one. With a 60 s interval after
            // an analog record at 10:00:00, the blocks are stamped 10:00:00, 10:01:00, 10:02:00.
            dateTime = dateTime.AddSeconds(intervalSeconds);
        }

        /// <summary>
        /// Rewrites the alarm states of the latest block's measured samples whose time equals the
        /// binary record's time, using the record's alarm bytes. Computed samples lie after this
        /// range and are not touched, and neither are samples at other times.
        /// </summary>
        private void FixLastAnalogSamplesAlarms(DateTime dateTime, UInt16 alarms1, UInt16 alarms2)
        {
            var index = lastAddedAnalogSamplesIndex;
            var count = index + lastAddedAnalogSamplesCount;
            while (index < count)
            {
                Sample sample = RecordData.Samples[index];
                ++index;

                if (sample.DateTime.Equals(dateTime))
                {
                    var channelId = sample.ChannelId;
                    var channelIndex = RecordData.Channels.FindIndex(
                        lastAddedAnalogChannelsIndex,
                        lastAddedAnalogChannelsCount,
                        ch => ch.Id == channelId);

                    if (channelIndex >= 0)
                    {
                        var channelNumber = RecordData.Channels[channelIndex].PhysicalNumber;
                        var channelFlag = (UInt16)(1 << (channelNumber - 1));

                        var isWatching = ((lastEnableAlarmsFlags & channelFlag) != 0);
                        var alarm1 = isWatching && ((alarms1 & channelFlag) != 0);
                        var alarm2 = isWatching && ((alarms2 & channelFlag) != 0);

                        sample.Alarm1State = alarm1;
                        sample.Alarm2State = alarm2;
                    }
                }
            }
        }

        /// <summary>
        /// Decodes a 12-byte binary record, which is an ordinary change, one of three stop kinds,
        /// or a modem failure. A stop forces interrupts on every analog channel and marks the
        /// recording as terminated. The next record then emits a RecOn alarm sample.
        /// </summary>
        private void DecodeBinaryRecord(ref DateTime dateTime, AlarmAction action)
        {
            if (rawDataIndex > rawDataTail - SIZE_BINARY_RECORD)
            {
                ErrorReports.Add(new ErrorReport(rawDataIndex, ErrorCodes.BinaryRecordIsTooShortAndWasIgnored));
                rawDataIndex = rawDataTail;
            }
            else
            {
                var stopRecord =
                    action == AlarmAction.RecOffFromDevice ||
                    action == AlarmAction.RecOffFromComputer ||
                    action == AlarmAction.RecOffFromFirmware;

                // After a stop, the next non-stop binary record emits a RecOn alarm sample in full
                // mode but no alarm sample for its own action. A further stop record still emits
                // its own sample.
                var recordOn = lastRecordTerminated;
                var decodeSample = !lastRecordTerminated || stopRecord;
                lastRecordTerminated = false;

                if (stopRecord)
                {
                    // If record was terminated there is no samples for all analog channels
                    // after device time - next record samples date/time start for all
                    // analog channels on date/time deducted in first byte in command
                    // Force for all analog channels send interrupt samples.
                    lastRecordTerminated = true;
                    // Every analog channel of the current config is forced, so the first block
                    // after a restart is interrupted even if its time happens to match the
                    // interval.
                    var i = lastAddedAnalogChannelsIndex;
                    var iMax = i + lastAddedAnalogChannelsCount;
                    while (i < iMax)
                    {
                        var channel = RecordData.Channels[i];
                        ++i;
                        var channelFlag = (UInt16)(1 << (channel.PhysicalNumber - 1));
                        lastAnalogForcedInterruptFlags |= channelFlag;
                    }
                }

                // The record's time also becomes the base time for analog blocks that follow it.
                dateTime = DateTimeConverts.BytesToDateTime(rawData, rawDataIndex + POS_DATA_DATE_TIME);
                var newAlarms1 = lastAlarms1;
                var newAlarms2 = lastAlarms2;

                // A modem-failure record has no alarm bytes, so the previous alarm values are
                // carried forward unchanged.
                if (action != AlarmAction.ModemSendingError)
                {
                    newAlarms1 = rawData[rawDataIndex + POS_BINARY_ALARM1];
                    newAlarms2 = rawData[rawDataIndex + POS_BINARY_ALARM2];
                }

                var statusWord = (UInt16)(rawData[rawDataIndex + POS_DATA_STATUS_WORD] + (256 * rawData[rawDataIndex + POS_DATA_STATUS_WORD + 1]));

                if (recordOn)
                {
                    DecodeAlarmSample(false, dateTime, AlarmAction.RecOn, lastAlarms1, newAlarms1, lastAlarms2, newAlarms2, lastStatusWord, statusWord);
                }

                // Alarm samples are decoded only in on change mode
                // for negative action (stop record) only - decode anyway
                if (decodeSample)
                {
                    if (action != AlarmAction.ModemSendingError)
                    {
                        // Stop records pass onChangeOnly as false, so they always emit a sample
                        // with their action. Ordinary records emit one only on a change.
                        DecodeAlarmSample(!stopRecord, dateTime, action, lastAlarms1, newAlarms1, lastAlarms2, newAlarms2, lastStatusWord, statusWord);
                    }
                    else
                    {
                        Byte modemStatusH = rawData[rawDataIndex + POS_BINARY_MODEM_STATUS_H];
                        Byte modemStatusL = rawData[rawDataIndex + POS_BINARY_MODEM_STATUS_L];
                        Byte modemState = rawData[rawDataIndex + POS_BINARY_MODEM_STATE];
                        Byte modemIndex = rawData[rawDataIndex + POS_BINARY_MODEM_INDEX];

                        DecodeModemSample(dateTime, action, modemStatusH, modemStatusL, modemState, modemIndex, statusWord);
                    }
                }

                // Modem-failure records produce no binary samples and leave the analog alarm
                // states as they are.
                if (action != AlarmAction.ModemSendingError)
                {
                    DecodeBinarySamples(true, false, dateTime, lastAlarms1, newAlarms1, lastAlarms2, newAlarms2, lastStatusWord, statusWord);
                    FixLastAnalogSamplesAlarms(dateTime, newAlarms1, newAlarms2);
                }

                lastAlarms1 = newAlarms1;
                lastAlarms2 = newAlarms2;
                lastStatusWord = statusWord;
                rawDataIndex += SIZE_BINARY_RECORD;
            }
        }

        /// <summary>
        /// Reads an 8-byte analog record (status word, mark, time) that sets the time for the data
        /// blocks after it. Only after a stop is the status word used, for a RecOn alarm sample;
        /// lastStatusWord is left as it is.
        /// </summary>
        private void DecodeAnalogRecord(ref DateTime dateTime)
        {
            if (rawDataIndex > rawDataTail - 8)
            {
                ErrorReports.Add(new ErrorReport(rawDataIndex, ErrorCodes.AnalogRecordIsTooShortAndWasIgnored));
                rawDataIndex = rawDataTail;
            }
            else
            {
                dateTime = DateTimeConverts.BytesToDateTime(rawData, rawDataIndex + POS_DATA_DATE_TIME);
                if (lastRecordTerminated)
                {
                    var statusWord = (UInt16)(rawData[rawDataIndex] + (256 * rawData[rawDataIndex + 1]));
                    DecodeAlarmSample(false, dateTime, AlarmAction.RecOn, lastAlarms1, lastAlarms1, lastAlarms2, lastAlarms2, lastStatusWord, statusWord);
                    lastRecordTerminated = false;
                }
                rawDataIndex += 8;
            }
        }

        /// <summary>
        /// Emits one mute alarm sample in full mode, using the record's old and new status words,
        /// with the alarm bytes unchanged. After a stop, a RecOn sample comes first at the same
        /// time, so the mute sample is shifted 100 ms by FixDateTimeForNewSample.
        /// </summary>
        private void DecodeMuteRecord(ref DateTime dateTime, AlarmAction action)
        {
            if (rawDataIndex > rawDataTail - SIZE_MUTE_RECORD)
            {
                ErrorReports.Add(new ErrorReport(rawDataIndex, ErrorCodes.MuteRecordIsTooShortAndWasIgnored));
                rawDataIndex = rawDataTail;
            }
            else
            {
                dateTime = DateTimeConverts.BytesToDateTime(rawData, rawDataIndex + POS_DATA_DATE_TIME);
                var oldStatusWord = (UInt16)(rawData[rawDataIndex + POS_MUTE_OLD_STATUS_WORD] + (256 * rawData[rawDataIndex + POS_MUTE_OLD_STATUS_WORD + 1]));
                var statusWord = (UInt16)(rawData[rawDataIndex + POS_DATA_STATUS_WORD] + (256 * rawData[rawDataIndex + POS_DATA_STATUS_WORD + 1]));
                if (lastRecordTerminated)
                {
                    DecodeAlarmSample(false, dateTime, AlarmAction.RecOn, lastAlarms1, lastAlarms1, lastAlarms2, lastAlarms2, oldStatusWord, statusWord);
                    lastRecordTerminated = false;
                }
                DecodeAlarmSample(false, dateTime, action, lastAlarms1, lastAlarms1, lastAlarms2, lastAlarms2, oldStatusWord, statusWord);
                lastStatusWord = statusWord;
                rawDataIndex += SIZE_MUTE_RECORD;
            }
        }

        /// <summary>
        /// Decodes one page: it sets the page window, reads the head, then dispatches records until
        /// the end mark or the page tail. Records are chosen by the word at offset 2. An unmarked
        /// word starts an analog data block only while blocks are expected; otherwise 4 bytes are
        /// skipped and reported.
        /// </summary>
        private void DecodePage(int pageNumber, Boolean pageFirst)
        {
            rawDataIndex = pageIndexes[pageNumber];
            rawDataTail = rawDataIndex + SIZE_RECORD_PAGE;
            DateTime dateTime;
            int intervalSeconds;
            Boolean analogAverage;
            Boolean fixedRecord;

            var partMark = BitConverter.ToUInt16(rawData, rawDataIndex + POS_HEAD_PART_MARK);

            if (partMark == PART_MARK_HEAD_SIMPLE)
            {
                DecodeSimpleHead(pageFirst, out dateTime, out intervalSeconds, out analogAverage, out fixedRecord);
            }
            else
            {
                DecodeExtendedHead(pageFirst, out dateTime, out intervalSeconds, out analogAverage, out fixedRecord);
            }

            // Data blocks may follow the head directly, without an analog record, whenever the
            // page carries analog channels.
            Boolean analogRecordExpected = (lastPageAnalogChannelsCount > 0);
            do
            {
                var fullMark = BitConverter.ToUInt32(rawData, rawDataIndex);
                var dataPartMark = BitConverter.ToUInt16(rawData, rawDataIndex + POS_DATA_PART_MARK);

                // The end mark finishes the page; any bytes after it are not read.
                if (fullMark == FULL_MARK_RECORD_END)
                {
                    rawDataIndex = rawDataTail;
                }
                else if (dataPartMark == PART_MARK_BINARY_RECORD)
                {
                    analogRecordExpected = false;
                    DecodeBinaryRecord(ref dateTime, AlarmAction.None);
                }
                else if (dataPartMark == PART_MARK_BINARY_STOP_DEV)
                {
                    analogRecordExpected = false;
                    DecodeBinaryRecord(ref dateTime, AlarmAction.RecOffFromDevice);
                }
                else if (dataPartMark == PART_MARK_BINARY_STOP_COMP)
                {
                    analogRecordExpected = false;
                    DecodeBinaryRecord(ref dateTime, AlarmAction.RecOffFromComputer);
                }
                else if (dataPartMark == PART_MARK_BINARY_STOP_FIRM)
                {
                    analogRecordExpected = false;
                    DecodeBinaryRecord(ref dateTime, AlarmAction.RecOffFromFirmware);
                }
                else if (dataPartMark == PART_MARK_BINARY_FAIL_SEND)
                {
                    analogRecordExpected = false;
                    DecodeBinaryRecord(ref dateTime, AlarmAction.ModemSendingError);
                }
                else if (dataPartMark == PART_MARK_ANALOG_RECORD)
                {
                    analogRecordExpected = (lastPageAnalogChannelsCount > 0);
                    DecodeAnalogRecord(ref dateTime);
                }
                else if (dataPartMark == PART_MARK_ALARM_STOP_DEV)
                {
                    analogRecordExpected = false;
                    DecodeMuteRecord(ref dateTime, AlarmAction.MuteFromDevice);
                }
                else if (dataPartMark == PART_MARK_ALARM_STOP_COMP)
                {
                    analogRecordExpected = false;
                    DecodeMuteRecord(ref dateTime, AlarmAction.MuteFromComputer);
                }

                else if (analogRecordExpected)
                {
                    DecodeAnalogSamples(analogAverage, ref dateTime, intervalSeconds);
                }
                else
                {
                    ErrorReports.Add(new ErrorReport(rawDataIndex, ErrorCodes.UnknownDataRecordWasIgnored));
                    // The scan resumes 4 bytes further on, and each unknown word there is reported
                    // in the same way.
                    rawDataIndex += 4;
                }
            }
            while (rawDataIndex < rawDataTail);
        }

        #endregion

        #region Public methods

        /// <summary>
        /// The base receives the data, config and record information. All five computed quantities
        /// are enabled by default; ComputedQuantities can replace the set, and it must be set
        /// before Decode so channel creation sees it.
        /// </summary>
        public CodecULogger(
            Byte[] rawData,
            Byte[] rawConfig,
            Byte[] rawDevInfo,
            Byte[] rawRecInfo,
            Boolean decodeDevInfoRequested,
            Byte[] firmware)
            : base(rawData, rawConfig, rawRecInfo)
        {
            this.rawDevInfo = rawDevInfo;
            this.decodeDevInfoRequested = decodeDevInfoRequested;
            this.firmware = new Melvitia.Types.FirmwareMelvitiaType(firmware);

            this.computedQuantities = new HashSet<ComputedQuantitiesEnum>
            {
                ComputedQuantitiesEnum.AbsHumidityComputedQuantityType,
                ComputedQuantitiesEnum.SpecHumidityComputedQuantityType,
                ComputedQuantitiesEnum.MixRatioComputedQuantityType,
                ComputedQuantitiesEnum.SpecEnthalpyComputedQuantityType,
                ComputedQuantitiesEnum.HumIndexComputedQuantityType,
            };
        }

        /// <summary>
        /// Runs the base checks, validates data and config, then decodes the samples. When device
        /// info is requested, a missing or wrongly sized rawDevInfo returns false even though the
        /// samples are already in RecordData. Otherwise the result is InternalDecode's.
        /// </summary>
        public override Boolean Decode()
        {
            if (!base.Decode())
            {
                return false;
            }

            if (rawData == null)
            {
                ErrorReports.Add(new ErrorReport(0, ErrorCodes.MissingDecodingData));
                return false;
            }

            if (rawConfig == null)
            {
                ErrorReports.Add(new ErrorReport(0, ErrorCodes.MissingDecodingConfig));
                return false;
            }

            if (rawConfig.Length != RawConfigSize)
            {
                ErrorReports.Add(new ErrorReport(0, ErrorCodes.DecodingConfigIsNotULogger));
                return false;
            }

            var result = InternalDecode();

            if (decodeDevInfoRequested)
            {
                if (rawDevInfo == null)
                {
                    ErrorReports.Add(new ErrorReport(0, ErrorCodes.MissingDevInfoParam));
                    return false;
                }

                if (rawDevInfo.Length != SIZE_RAW_INFO)
                {
                    ErrorReports.Add(new ErrorReport(0, ErrorCodes.MissingDevInfoParamSize));
                    return false;
                }

                // Device info fields sit at fixed offsets: firmware bytes at 0 and 2, single bytes
                // 6 to 10, two state bytes at 11, the device time at 14, alarm bytes at 18 and 19,
                // and more bytes up to 23.
                var info = new DeviceInfoULogger();

                info.Firmware = new Byte[2];
                Array.Copy(rawDevInfo, 0, info.Firmware, 0, 2);

                info.FirmwareX = new Byte[4];
                Array.Copy(rawDevInfo, 2, info.FirmwareX, 0, 4);

                info.SCom = rawDevInfo[6];
                info.NConf = rawDevInfo[7];
                info.SetupAct = rawDevInfo[8];
                info.SwAPI = rawDevInfo[9];
                info.SlfBat = rawDevInfo[10];

                info.AState = new Byte[2];
                Array.Copy(rawDevInfo, 11, info.AState, 0, 2);

                info.MemOccP = rawDevInfo[13];

                info.DeviceTime = DateTimeConverts.BytesToDateTime(rawDevInfo, 14);

                info.Alarm1 = rawDevInfo[18];
                info.Alarm2 = rawDevInfo[19];

                info.BattP = rawDevInfo[20];
                info.Aux0 = rawDevInfo[21];
                info.Aux1 = rawDevInfo[22];

                info.DevON = rawDevInfo[23];

                info.Values = new DisplayValue[8];
                for (Byte valueNumber = 0; valueNumber < info.Values.Length; ++valueNumber)
                {
                    // The eight display values start at offsets 24, 48, and so on up to 192, using
                    // a stride of 24.
                    info.Values[valueNumber] = new DisplayValue(rawDevInfo, SIZE_HEAD_SIMPLE + valueNumber * SIZE_HEAD_SIMPLE);
                }

                info.StartPCRecTime = DateTimeConverts.BytesToDateTime(rawDevInfo, 216);
                info.EndPCRecTime = DateTimeConverts.BytesToDateTime(rawDevInfo, 220);

                info.IntTemp = new FloatAndStateCommon(rawDevInfo, 224);
                info.PgH = rawDevInfo[228];
                info.PgL = rawDevInfo[229];
                info.A2 = rawDevInfo[230];
                info.A1 = rawDevInfo[231];
                info.A0 = rawDevInfo[232];

                this.RecordData.DeviceInfo = info;

                // The record information is parsed only on this device-info path.
                this.RecordData.RecordInfo = MSXCodec.ParseRecordInformation(rawRecordInformation);
            }

            return result;
        }

        /// <summary>
        /// Resets all running state, then decodes the first sorted page with pageFirst and the rest
        /// in order. It widens the record's time bounds to cover every sample. It returns true only
        /// when no error report was added, so even one skipped empty page makes it false.
        /// </summary>
        private Boolean InternalDecode()
        {
            CreatePageIndexes();

            lastAlarms1 = 0x00;
            lastAlarms2 = 0x00;
            lastStatusWord = 0x00;
            lastRecordTerminated = false;

            lastAddedBinaryChannelsCount = 0;
            lastAddedBinaryChannelsIndex = 0;
            lastAddedBinaryChannelsFlags = 0;

            lastAddedAnalogChannelsCount = 0;
            lastAddedAnalogChannelsIndex = 0;
            lastAddedAnalogChannelsFlags = 0;

            // Enable bits start all set and forced bits all clear. Each channel's first sample is
            // still interrupted, because it is forced as new and has no previous sample.
            lastAnalogEnableInterruptFlags = 0xFFFF;
            lastAnalogForcedInterruptFlags = 0x0000;

            lastAddedAnalogSamplesCount = 0;
            lastAddedAnalogSamplesIndex = 0;

            // The time histories are reset so that times from an earlier run cannot shift or drop
            // samples in this one.
            foreach (var histor in lastAddedSampleTimes.Values)
            {
                histor.RealTime = DateTime.MinValue;
                histor.ValidTime = DateTime.MinValue;
            }

            if (pageIndexes.Count > 0)
            {
                DecodePage(0, true);
            }
            for (int pageNumber = 1; pageNumber < pageIndexes.Count; pageNumber++)
            {
                DecodePage(pageNumber, false);
            }

            // MinDateTime and MaxDateTime are only widened here, starting from whatever values
            // RecordData already holds.
            foreach (Sample sample in RecordData.Samples)
            {
                if (sample.DateTime < RecordData.MinDateTime)
                {
                    RecordData.MinDateTime = sample.DateTime;
                }
                if (sample.DateTime > RecordData.MaxDateTime)
                {
                    RecordData.MaxDateTime = sample.DateTime;
                }
            }

            return ErrorReports.Count == 0;
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Replaces the enabled computed quantities, collapsing duplicates. Assigning null throws
        /// when foreach reaches it. Channel creation and sample computation both read this set, so
        /// it should stay the same during a decode.
        /// </summary>
        public List<ComputedQuantitiesEnum> ComputedQuantities
        {
            set
            {
                computedQuantities.Clear();
                foreach (var item in value)
                {
                    computedQuantities.Add(item);
                }
            }
        }

        #endregion

        #region Override

        /// <summary>
        /// Returns 11, the same number as the modem pseudo channel's physical number.
        /// </summary>
        protected override Int32 GetMaxChannelCount
        {
            get
            {
                return 11; // iMaxChannelCount;
            }
        }

        /// <summary>
        /// Decode compares rawConfig.Length with this size before decoding anything.
        /// </summary>
        protected override int RawConfigSize => SIZE_RAW_CONFIG;

        #endregion
    }
}
