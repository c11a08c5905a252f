/*
 * Decodes a Multilogger record memory image into devices, channels and samples in RecordData, and
 * adds an ErrorReport tagged with a byte offset for each problem found. Decode checks the inputs
 * and calls InternalDecode. InternalDecode indexes the 4096-byte pages, sorts them by page number
 * and decodes them in that order. Each page starts with a simple or extended header that can
 * rebuild the configuration and add a new device with its alarm, binary and analog channels,
 * followed by binary, analog, mute and value records. The last* fields carry state from record to
 * record and page to page, so pages must run in order and only the first with pageFirst true.
 */
using System;
using System.Linq;

using Melvitia.Common.DataManage;
using Melvitia.Errors;
using Melvitia.Types;
using Melvitia.Utils.ConvertUtils;
using Melvitia.Configuration.Types.Multilogger;
using Melvitia.Configuration.Builder.Multilogger;
using Melvitia.Configuration.Types;
using Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols.MultiloggerProtocol;
using Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols;
using Melvitia.MSXUtils;
using Melvitia.RecordCodecs.Constants;

namespace Melvitia.RecordCodecs.Multilogger
{
    public class CodecMultilogger : Codec
    {
        /// <summary>
        /// Byte value at offset 2 of a page that marks it as unused; CreatePageIndexes reports such
        /// pages as empty instead of indexing them.
        /// </summary>
        const byte ID_BYTE_EMPTY_PAGE = 0;

        const int SIZE_RAW_CONFIG = 65536;
        const int SIZE_RAW_INFO = 512;
        const int SIZE_RECORD_PAGE = 4096;
        /// <summary>
        /// Extended header length is 1296 bytes: a 16-byte fixed part, 256 bytes of global
        /// configuration at offset 16 and 1024 bytes of channel configuration at offset 272.
        /// </summary>
        const int SIZE_HEAD_EXTEND = 16 + 1024 + 256;
        const int SIZE_HEAD_SIMPLE = 24;
        const int SIZE_BINARY_RECORD = 12;
        const int SIZE_MUTE_RECORD = 12;

        const int SIZE_FULL_MARK = 4;
        const int SIZE_DATE_TIME = 4;
        const int SIZE_ANALOG_VALUE = 4;

        /// <summary>
        /// Offsets inside a page header. Several share a position because they read different
        /// widths or belong to different header kinds: the page number and the full end mark both
        /// start at 0.
        /// </summary>
        const int POS_HEAD_FULL_MARK = 0;
        const int POS_HEAD_PART_MARK = 2;
        const int POS_HEAD_PAGE_NUMBER = 0;
        const int POS_HEAD_DATE_TIME = 4;
        const int POS_HEAD_ALARM1 = 8;
        const int POS_HEAD_ALARM2 = 10;
        const int POS_HEAD_STATUS_WORD = 12;
        const int POS_HEAD_CONFIG_NUMBER = 14;
        const int POS_HEAD_INTERVAL = 15;
        const int POS_HEAD_Z_CHANN = 16;
        /// <summary>
        /// Low bits of this byte select fixed recording and, together with bit 5, average sampling;
        /// DecodeSimpleHead tests them.
        /// </summary>
        const int POS_HEAD_REC_MODE_2 = 18; //sample mode new (average or value)
        const int POS_HEAD_GLOBAL_CONFIG = 16;
        const int POS_HEAD_CHANNEL_CONFIG = 16 + 256;

        /// <summary>
        /// The lowest bit of the page-type byte is clear when the record was stopped before this
        /// page; the simple and extended headers keep that byte at different offsets.
        /// </summary>
        const int POS_SHEAD_PAGE_TYPE = 20;
        const int POS_EHEAD_PAGE_TYPE = 15;

        /// <summary>
        /// Offsets inside a 12-byte binary or mute record: status word at 0, part mark at 2, time
        /// at 4 and the two alarm words at 8 and 10. Mute records hold the previous status word at
        /// 10 instead.
        /// </summary>
        const int POS_DATA_FULL_MARK = 0;
        const int POS_DATA_PART_MARK = 2;
        const int POS_DATA_STATUS_WORD = 0;
        const int POS_DATA_DATE_TIME = 4;
        const int POS_ANALOG_VALUES = 8;

        const int POS_BINARY_ALARM1 = 8;
        const int POS_BINARY_ALARM2 = 10;

        const int POS_MUTE_OLD_STATUS_WORD = 10;

        /// <summary>
        /// Part marks are built with BitConverter from the same byte pairs that
        /// BitConverter.ToUInt16 later reads at offset 2 of each record, so the comparison gives
        /// the same result on either byte order.
        /// </summary>
        readonly static ushort PART_MARK_HEAD_EXTEND = BitConverter.ToUInt16(new byte[] { 0xE0, 0xFF }, 0);
        readonly static ushort PART_MARK_HEAD_SIMPLE = BitConverter.ToUInt16(new byte[] { 0xE1, 0xFF }, 0);

        readonly static ushort PART_MARK_BINARY_RECORD = BitConverter.ToUInt16(new byte[] { 0xD0, 0xFF }, 0);
        readonly static ushort PART_MARK_BINARY_STOP_KEYB = BitConverter.ToUInt16(new byte[] { 0xD1, 0xFF }, 0);
        readonly static ushort PART_MARK_BINARY_STOP_COMP = BitConverter.ToUInt16(new byte[] { 0xD2, 0xFF }, 0);

        readonly static ushort PART_MARK_ANALOG_RECORD = BitConverter.ToUInt16(new byte[] { 0xC0, 0xFF }, 0);

        readonly static ushort PART_MARK_ALARM_STOP_KEYB = BitConverter.ToUInt16(new byte[] { 0xB1, 0xFF }, 0);
        readonly static ushort PART_MARK_ALARM_STOP_COMP = BitConverter.ToUInt16(new byte[] { 0xB2, 0xFF }, 0);

        readonly static uint FULL_MARK_RECORD_END = BitConverter.ToUInt32(new byte[] { 0xFF, 0xFF, 0xFF, 0xFF }, 0);

        /// <summary>
        /// Used both as the alarm channel's physical number and as its key in lastAddedSampleTimes,
        /// so alarm timestamps are adjusted apart from those of channels 1 to 16.
        /// </summary>
        const int ALARM_CHANNEL_PHYSICAL_NUMBER = 17;

        /// <summary>
        /// Status word bits that hold the current state of binary inputs 2 and 3.
        /// </summary>
        const ushort SW_BIT_BINARY_INPUT_2 = 0x0001;
        const ushort SW_BIT_BINARY_INPUT_3 = 0x0002;

        protected bool decodeDevInfoRequested;
        protected byte[] rawDevInfo;

        /// <summary>
        /// Alarm words and status word from the latest header or binary record; later records are
        /// compared with them to find changes.
        /// </summary>
        ushort lastAlarms1;
        ushort lastAlarms2;
        ushort lastStatusWord;
        byte lastConfigNumber;

        ConfigurationMultiLogger lastConfig;

        /// <summary>
        /// Bit n-1 is set when channel number n has at least one enabled alarm; alarm bits of other
        /// channels are ignored.
        /// </summary>
        EventChannel lastAddedAlarmChannel;
        ushort lastEnableAlarmsFlags;

        /// <summary>
        /// The binary and analog channels of the current configuration form contiguous runs in
        /// RecordData.Channels, starting at Index with Count entries, and Flags holds one bit per
        /// channel number.
        /// </summary>
        int lastAddedBinaryChannelsCount;
        int lastAddedBinaryChannelsIndex;
        ushort lastAddedBinaryChannelsFlags;

        int lastAddedAnalogChannelsCount;
        int lastAddedAnalogChannelsIndex;
        ushort lastAddedAnalogChannelsFlags;

        /// <summary>
        /// Analog channels that the current page header says each value row contains; this can
        /// differ from the channels that were added.
        /// </summary>
        int lastPageAnalogChannelsCount;
        ushort lastPageAnalogChannelsFlags;
        /// <summary>
        /// Forced bits mark channels whose next analog sample must be flagged as an interrupt. This
        /// happens after a stop or when the channel joins a new channel set. Each bit is cleared
        /// once that sample is written.
        /// </summary>
        ushort lastAnalogEnableInterruptFlags;
        ushort lastAnalogForcedInterruptFlags;

        /// <summary>
        /// Range in RecordData.Samples of the most recent analog value row, used for interrupt
        /// checks and alarm fixes.
        /// </summary>
        int lastAddedAnalogSamplesCount;
        int lastAddedAnalogSamplesIndex;

        private void CreatePageIndexes()
        {
            // Only whole pages are indexed. For example, a length of 10000 leaves a tail of 10000
            // % 4096 = 1808, so the limit becomes 8192 and two pages are scanned, with
            // CODEC_TAIL_2_SHORT reported at 8192. A length of zero scans nothing.
            pageIndexes.Clear();
            int idx = 0;
            int rawDataPagesTail = rawData.Length % SIZE_RECORD_PAGE;
            if (rawDataPagesTail == 0)
                rawDataPagesTail = rawData.Length;
            else
            {
                rawDataPagesTail = rawData.Length - rawDataPagesTail;
                ErrorReports.Add(new ErrorReport(rawDataPagesTail, ErrorCodes.CODEC_TAIL_2_SHORT));
            }
            for (idx = 0; idx < rawDataPagesTail; idx += SIZE_RECORD_PAGE)
            {
                uint fullMark = BitConverter.ToUInt32(rawData, idx);
                // A page is empty when its byte at offset 2 is zero or its first four bytes are
                // the end mark. Otherwise it must carry a simple or extended header mark to be
                // indexed.
                if (rawData[idx + POS_HEAD_PART_MARK] != ID_BYTE_EMPTY_PAGE && fullMark != FULL_MARK_RECORD_END)
                {
                    ushort partMarkHead = BitConverter.ToUInt16(rawData, idx + POS_HEAD_PART_MARK);
                    if (partMarkHead == PART_MARK_HEAD_SIMPLE || partMarkHead == PART_MARK_HEAD_EXTEND)
                        pageIndexes.Add(idx); // There is header
                    else
                        ErrorReports.Add(new ErrorReport(idx, ErrorCodes.CODEC_UNEXPECTED_DATA)); // There isn't any header
                }
                else
                    ErrorReports.Add(new ErrorReport(idx, ErrorCodes.CODEC_EMPTY_DATA));
            }
            // Pages are sorted by the little-endian page number in their first two bytes, so
            // decoding follows page order rather than memory order. For example, bytes 0x03 0x01
            // give 3 + 256 = 259.
            pageIndexes.Sort((x, y) =>
            {
                int numberPageX = rawData[x] + 256 * rawData[x + 1], numberPageY = rawData[y] + 256 * rawData[y + 1];
                return numberPageX.CompareTo(numberPageY);
            });
        }

        /// <summary>
        /// Rebuilds lastConfig from the current rawConfig buffer. If the builder fails, an error is
        /// reported but the partly filled configuration stays in use.
        /// </summary>
        private void CreateNewConfig()
        {
            lastConfig = new ConfigurationMultiLogger();
            ConfigurationBuilderMultilogger cb = new ConfigurationBuilderMultilogger(null);
            ConfigurationBuilderMultiloggerError cbErr;
            if (!cb.DecodeForRecord(rawConfig, lastConfig, out cbErr))
                ErrorReports.Add(new ErrorReport(rawDataIndex, ErrorCodes.CODEC_CONFIG_BADLENGTH));
        }

        /// <summary>
        /// New device and channel Ids are one greater than the Id of the last list entry, or 1 when
        /// the list is empty.
        /// </summary>
        private int GetLastDeviceId()
        {
            int countDevices = RecordData.Devices.Count;
            if (countDevices > 0)
                return RecordData.Devices[countDevices - 1].Id;
            else
                return 0;
        }

        private int GetLastChannelId()
        {
            int countChannels = RecordData.Channels.Count;
            if (countChannels > 0)
                return RecordData.Channels[countChannels - 1].Id;
            else
                return 0;
        }

        /// <summary>
        /// Update lastEnableAlarmsFlags from lastConfig
        /// </summary>
        private void UpdateEnableAlarmsFlags()
        {
            // Example: a channel with number 3 and any enabled alarm sets bit 0x0004. A channel
            // with only disabled alarms adds nothing.
            lastEnableAlarmsFlags = 0;
            foreach (ChannelMultilogger configChannel in lastConfig.Channels)
            {
                ushort b = (ushort)(1 << (configChannel.Number - 1));
                foreach (AlarmMultilogger alarm in configChannel.Alarms)
                {
                    if (alarm.Enabled)
                        lastEnableAlarmsFlags |= b;
                }
            }
        }

        /// <summary>
        /// Only copies fields from the configuration. Id is left for the caller to assign, as
        /// AddNewDevice does.
        /// </summary>
        public static Device CreateDevice(ConfigurationMultiLogger config)
        {
            Device dev = new Device();

            dev.Type = Types.DevType.MultiLogger; // One of {DEV_T_MSX, DEV_T_MULTILOGGER, DEV_T_MX, ...}

            dev.KindActual = config.DevKind;      // Device application (dev.application), see DEVS_APPL_XXX.
            dev.KindUnique = config.Kind;         // Unique device kind (field cfg.kind in configuration).

            dev.SerialNumber = config.SerialNumber.ToBCDInt(); // Serial number, 0 if unknown.

            dev.ModelName = config.Model;         // Model (e.g. "CMR160_B", "CMR560"), empty if unknown.
            dev.Description = config.DeviceDescription;// Device description (e.g. "červená pec"), empty if unknown.

            dev.Config = config;
            return dev;
        }

        private void AddNewDevice()
        {
            Device device = CreateDevice(lastConfig);
            device.Id = GetLastDeviceId() + 1;
            RecordData.Devices.Add(device);
        }


        /// <summary>
        /// Must run after AddNewDevice, because DeviceId is taken from the last device in the list.
        /// </summary>
        private void AddNewAlarmChannel()
        {
            lastAddedAlarmChannel = new EventChannel();
            lastAddedAlarmChannel.Id = GetLastChannelId() + 1;
            lastAddedAlarmChannel.DeviceId = GetLastDeviceId();
            lastAddedAlarmChannel.DeviceType = Types.DevType.MultiLogger;

            lastAddedAlarmChannel.PhysicalNumber = ALARM_CHANNEL_PHYSICAL_NUMBER; // Channel number on the device (0, 1, 2, ..). ALFA HARDCODED!
            lastAddedAlarmChannel.InputNumber = -1;               // Configured input number, -1 if unknown
            lastAddedAlarmChannel.Description = Resources.StrLocal.FixRecordCodecsAlarmChannel; // Channel description.

            RecordData.Channels.Add(lastAddedAlarmChannel);
        }

        /// <summary>
        /// Throws when the channel's input is missing from the configuration or is not binary. For
        /// inputs other than 2 and 3 it returns false, and the channel is still created but has no
        /// state titles.
        /// </summary>
        public static bool CreateBinaryChannel(ConfigurationMultiLogger config, ChannelMultilogger configChannel, out BinaryChannel channel)
        {
            DeviceInput configInput = config.Inputs.Find(_input => _input.Number == configChannel.Input);
            if (configInput == null)
                throw new InvalidOperationException(StrConst.FixExceptionConfigIntegrity);
            if (!configInput.IsProbeBinary)
                throw new InvalidOperationException(StrConst.FixExceptionBinaryChannelExpected);

            channel = new BinaryChannel();

            channel.PhysicalNumber = configChannel.Number; // Channel number on the device (0, 1, 2, ..)
            channel.InputNumber = configChannel.Input;     // Configured input number, -1 in ProtoA
            channel.Description = configInput.Description;  // Channel description.
            channel.SignalName = configChannel.Description; // Binary signal name        

            if (configInput.Number == 2)
            {
                channel.StateLTitle = config.BinaryStateFalseDescriptionA; //Binary state + description (MSX_BINARY_STATE). setting it on load
                channel.StateHTitle = config.BinaryStateTrueDescriptionA; //Binary state + description (MSX_BINARY_STATE). setting it on load
            }
            else if (configInput.Number == 3)
            {
                channel.StateLTitle = config.BinaryStateFalseDescriptionB; //Binary state + description (MSX_BINARY_STATE). setting it on load
                channel.StateHTitle = config.BinaryStateTrueDescriptionB; //Binary state + description (MSX_BINARY_STATE). setting it on load
            }
            else return false;
            return true;
        }

        /// <summary>
        /// Accepts channels whose data type is ANALOG or UNKNOWN. A missing input gives a fallback
        /// description instead of an exception.
        /// </summary>
        public static AnalogChannel CreateAnalogChannel(bool analogAverage, ConfigurationMultiLogger config, ChannelMultilogger configChannel)
        {
            ChannelMultilogger.DataTypeEnum dataType = configChannel.GetDataType(config.Inputs);
            if (dataType != ChannelMultilogger.DataTypeEnum.ANALOG && dataType != ChannelMultilogger.DataTypeEnum.UNKNOWN)
                throw new InvalidOperationException(StrConst.FixExceptionAnalogChannelExpected);

            AnalogChannel analogChannel = new AnalogChannel();

            analogChannel.PhysicalNumber = configChannel.Number; // Channel number on the device (0, 1, 2, ..)
            analogChannel.InputNumber = configChannel.Input;     // Configured input number, -1 in ProtoA

            {
                DeviceInput configInput = config.Inputs.Find(_input => _input.Number == configChannel.Input);
                if (configInput != null)
                    analogChannel.Description = configInput.Description;  // Channel description.
                else
                    analogChannel.Description = Resources.StrLocal.FixRecordCodecsChannelNoInput;
            }

            analogChannel.IsComputed = false;
            analogChannel.IsAverage = analogAverage;

            analogChannel.QuantityName = configChannel.Description;
            analogChannel.QuantityUnit = configChannel.PhysicalUnit;
            analogChannel.QuantityDecs = configChannel.Decimals;
            return analogChannel;
        }

        /// <summary>
        /// Adds every recording binary channel of lastConfig after the current end of
        /// RecordData.Channels, with consecutive Ids, and records the run so that
        /// DecodeBinarySamples can walk it.
        /// </summary>
        private void AddNewBinaryChannels()
        {
            lastAddedBinaryChannelsFlags = 0;
            lastAddedBinaryChannelsCount = 0;
            lastAddedBinaryChannelsIndex = RecordData.Channels.Count;
            foreach (ChannelMultilogger configChannel in lastConfig.Channels)
                if (configChannel.Recording && configChannel.GetDataType(lastConfig.Inputs) == ChannelMultilogger.DataTypeEnum.BINARY)
                {
                    BinaryChannel binaryChannel;
                    if (!CreateBinaryChannel(lastConfig, configChannel, out binaryChannel))
                        ErrorReports.Add(new ErrorReport(rawDataIndex, ErrorCodes.CODEC_NONBIN_CHANNEL));

                    binaryChannel.Id = GetLastChannelId() + 1;
                    binaryChannel.DeviceId = GetLastDeviceId();
                    binaryChannel.DeviceType = Types.DevType.MultiLogger;
                    RecordData.Channels.Add(binaryChannel);

                    ushort b = (ushort)(1 << (configChannel.Number - 1));
                    lastAddedBinaryChannelsFlags |= b;
                    lastAddedBinaryChannelsCount++;

                }
        }

        private void AddNewAnalogChannels(bool analogAverage)
        {
            // The previous channel set is kept so that channels new to this set can be forced to
            // start with an interrupt.
            ushort lastFlags = lastAddedAnalogChannelsFlags;
            lastAddedAnalogChannelsFlags = 0;
            lastAddedAnalogChannelsCount = 0;
            lastAddedAnalogChannelsIndex = RecordData.Channels.Count;
            foreach (ChannelMultilogger configChannel in lastConfig.Channels)
                if (configChannel.Recording)
                {
                    ChannelMultilogger.DataTypeEnum dataType = configChannel.GetDataType(lastConfig.Inputs);
                    if (dataType == ChannelMultilogger.DataTypeEnum.ANALOG || dataType == ChannelMultilogger.DataTypeEnum.UNKNOWN)
                    {
                        AnalogChannel analogChannel = CreateAnalogChannel(analogAverage, lastConfig, configChannel);
                        analogChannel.Id = GetLastChannelId() + 1;
                        analogChannel.DeviceId = GetLastDeviceId();
                        analogChannel.DeviceType = Types.DevType.MultiLogger;
                        RecordData.Channels.Add(analogChannel);

                        ushort b = (ushort)(1 << (configChannel.Number - 1));
                        lastAddedAnalogChannelsFlags |= b;
                        lastAddedAnalogChannelsCount++;

                    }
                }
            // Example: a previous set of 0b0011 and a new set of 0b0110 give ~0b0011 & 0b0110 =
            // 0b0100, so only channel 3 is forced.
            lastAnalogForcedInterruptFlags |= (ushort)((~lastFlags) & lastAddedAnalogChannelsFlags);
        }

        /// <summary>
        /// The config number is read but the configuration is rebuilt only on the first page, from
        /// the caller's rawConfig. The sampling mode and channel mask come from the header itself.
        /// </summary>
        private void DecodeSimpleHead(bool pageFirst, out DateTime dateTime, out int intervalSeconds, out bool analogAverage, out bool fixedRecord)
        {
            byte configNumber = rawData[rawDataIndex + POS_HEAD_CONFIG_NUMBER];
            dateTime = DateTimeConverts.BytesToDateTime(rawData, rawDataIndex + POS_HEAD_DATE_TIME);
            ushort alarms1 = (ushort)(rawData[rawDataIndex + POS_HEAD_ALARM1] + 256 * rawData[rawDataIndex + POS_HEAD_ALARM1 + 1]);
            ushort alarms2 = (ushort)(rawData[rawDataIndex + POS_HEAD_ALARM2] + 256 * rawData[rawDataIndex + POS_HEAD_ALARM2 + 1]);
            ushort status = (ushort)(rawData[rawDataIndex + POS_HEAD_STATUS_WORD] + 256 * rawData[rawDataIndex + POS_HEAD_STATUS_WORD + 1]);
            bool recTerminated = (rawData[rawDataIndex + POS_SHEAD_PAGE_TYPE] & 1) == 0;
            intervalSeconds = (new RecordInterval(rawData[rawDataIndex + POS_HEAD_INTERVAL], null)).ToSeconds();
            // Average mode is true when bit 5 is set and bits 0 to 2 are clear. Fixed recording is
            // true when bits 0 to 2 are clear.
            analogAverage = (rawData[rawDataIndex + POS_HEAD_REC_MODE_2] & 0b00100111) == 0b00100000;
            fixedRecord = (rawData[rawDataIndex + POS_HEAD_REC_MODE_2] & 0b00000111) == 0b00000000;

            lastPageAnalogChannelsFlags = (ushort)(rawData[rawDataIndex + POS_HEAD_Z_CHANN] + 256 * rawData[rawDataIndex + POS_HEAD_Z_CHANN + 1]);
            lastPageAnalogChannelsCount = CountBits(lastPageAnalogChannelsFlags);

            if (pageFirst)
            {
                CreateNewConfig();
                AddNewDevice();
                AddNewAlarmChannel();
                AddNewBinaryChannels();
                AddNewAnalogChannels(analogAverage);

                UpdateEnableAlarmsFlags();
            }
            // The header's channel mask is expected to match the analog channels added from the
            // configuration; a mismatch is only reported, and the header mask still decides how
            // values are read.
            if (lastPageAnalogChannelsFlags != lastAddedAnalogChannelsFlags)
                ErrorReports.Add(new ErrorReport(rawDataIndex, ErrorCodes.CODEC_UNEXPECTED_HEADER));
            // At the start of a record, after a stop, or when this page starts a new record, a
            // RecOn alarm sample and a full set of binary samples flagged as interrupts are
            // written. Passing old values equal to new values makes them unconditional.
            if (pageFirst || recTerminated || lastRecordTerminated)
            {
                lastRecordTerminated = false;

                DecodeAlarmSample(false, dateTime, AlarmAction.RecOn, alarms1, alarms1, alarms2, alarms2, status, status);
                DecodeBinarySamples(false, true, dateTime, alarms1, alarms1, alarms2, alarms2, status, status);
            }

            lastConfigNumber = configNumber;
            lastAlarms1 = alarms1;
            lastAlarms2 = alarms2;
            lastStatusWord = status;
            rawDataIndex += SIZE_HEAD_SIMPLE;
        }

        private void DecodeExtendedHead(bool pageFirst, out DateTime dateTime, out int intervalSeconds, out bool analogAverage, out bool fixedRecord)
        {
            byte configNumber = rawData[rawDataIndex + POS_HEAD_CONFIG_NUMBER];
            // A change of config number between pages starts a new device and channel set, even
            // within one record image.
            bool newConfigNumber = pageFirst || lastConfigNumber != configNumber;
            if (newConfigNumber)
            {
                // The header's config number and its global and channel configuration blocks are
                // copied into rawConfig at offsets 255, 256 and 512, so that CreateNewConfig
                // builds from them.
                rawConfig[255] = configNumber;
                Array.Copy(rawData, rawDataIndex + POS_HEAD_GLOBAL_CONFIG, rawConfig, 256, 256);
                Array.Copy(rawData, rawDataIndex + POS_HEAD_CHANNEL_CONFIG, rawConfig, 512, 1024);
                CreateNewConfig();
            }
            dateTime = DateTimeConverts.BytesToDateTime(rawData, rawDataIndex + POS_HEAD_DATE_TIME);
            ushort alarms1 = (ushort)(rawData[rawDataIndex + POS_HEAD_ALARM1] + 256 * rawData[rawDataIndex + POS_HEAD_ALARM1 + 1]);
            ushort alarms2 = (ushort)(rawData[rawDataIndex + POS_HEAD_ALARM2] + 256 * rawData[rawDataIndex + POS_HEAD_ALARM2 + 1]);
            ushort status = (ushort)(rawData[rawDataIndex + POS_HEAD_STATUS_WORD] + 256 * rawData[rawDataIndex + POS_HEAD_STATUS_WORD + 1]);
            bool recTerminated = (rawData[rawDataIndex + POS_EHEAD_PAGE_TYPE] & 1) == 0;
            // Unlike the simple header, interval and mode come from the decoded configuration, so
            // these lines need lastConfig to be set already.
            intervalSeconds = lastConfig.RecordInterval.ToSeconds();
            analogAverage = lastConfig.RecordType == RecordTypeEnum.RTMANUAL && lastConfig.RecordMode == RecordModeEnum.RecordModeAverage;
            fixedRecord = lastConfig.RecordType == RecordTypeEnum.RTMANUAL;

            if (newConfigNumber)
            {
                AddNewDevice();
                AddNewAlarmChannel();
                AddNewBinaryChannels();
                AddNewAnalogChannels(analogAverage);
                // The extended header has no channel mask, so the page layout is taken from the
                // channels just added.
                lastPageAnalogChannelsFlags = lastAddedAnalogChannelsFlags;
                lastPageAnalogChannelsCount = lastAddedAnalogChannelsCount;

                UpdateEnableAlarmsFlags();
            }
            if (newConfigNumber || recTerminated || lastRecordTerminated)
            {
                lastRecordTerminated = false;

                DecodeAlarmSample(false, dateTime, AlarmAction.RecOn, alarms1, alarms1, alarms2, alarms2, status, status);
                DecodeBinarySamples(false, true, dateTime, alarms1, alarms1, alarms2, alarms2, status, status);
            }

            lastConfigNumber = configNumber;
            lastAlarms1 = alarms1;
            lastAlarms2 = alarms2;
            lastStatusWord = status;
            rawDataIndex += SIZE_HEAD_EXTEND;
        }

        /// <summary>
        /// Gives each channel distinct timestamps when one decoded time repeats by shifting each
        /// repeat 100 ms later. For example, 12:00:00 arriving three times gives 12:00:00,
        /// 12:00:00.100 and 12:00:00.200. Once the shift reaches 900 ms the sample is rejected with
        /// a report, so at most ten samples share one decoded time.
        /// </summary>
        private bool FixDateTimeForNewSample(int channelNumber, ref DateTime dateTime)
        {
            LastAddedSampleTime t = lastAddedSampleTimes[channelNumber];
            if (dateTime.Equals(t.ValidTime))
            {
                if ((t.RealTime - t.ValidTime).Milliseconds >= 900)
                {
                    ErrorReports.Add(new ErrorReport(rawDataIndex, ErrorCodes.CODEC_TOO_MANY_SIMTIMEVALUES));
                    return false;
                }
                t.RealTime = t.RealTime.AddMilliseconds(100);
                dateTime = t.RealTime;
            }
            else
            {
                t.RealTime = dateTime;
                t.ValidTime = dateTime;
            }
            return true;
        }

        /// <summary>
        /// With onChangeOnly, alarm bits are first masked to channels with enabled alarms, and a
        /// sample is written only if either alarm word or the compared status flags differ. Without
        /// it, a sample is always attempted.
        /// </summary>
        private void DecodeAlarmSample(bool onChangeOnly, DateTime dateTime, AlarmAction alarmAction, ushort oldAlarms1, ushort newAlarms1, ushort oldAlarms2, ushort newAlarms2, ushort oldStatusWord, ushort newStatusWord)
        {
            bool ok = true;
            if (onChangeOnly)
            {
                oldAlarms1 &= lastEnableAlarmsFlags;
                newAlarms1 &= lastEnableAlarmsFlags;
                oldAlarms2 &= lastEnableAlarmsFlags;
                newAlarms2 &= lastEnableAlarmsFlags;
                ok = oldAlarms1 != newAlarms1 || oldAlarms2 != newAlarms2 || !BeltevoProtoAStateHelper.Multilogger.CompareAStateAlarmFlags(oldStatusWord, newStatusWord);
            }
            if (ok)
            {
                ok = FixDateTimeForNewSample(ALARM_CHANNEL_PHYSICAL_NUMBER, ref dateTime);
                if (ok)
                {
                    AlarmSampleMultilogger sample = new AlarmSampleMultilogger();
                    sample.ChannelId = lastAddedAlarmChannel.Id;
                    sample.Interrupt = false;
                    sample.DateTime = dateTime;
                    BeltevoProtoAStateHelper.Multilogger.FillAlarmSampleFromAState(newStatusWord, sample);
                    sample.Alarm1States = newAlarms1;
                    sample.Alarm2States = newAlarms2;
                    sample.Action = alarmAction;
                    RecordData.Samples.Add(sample);
                }
            }
        }

        private void DecodeBinarySamples(bool onChangeOnly, bool interrupt, DateTime dateTime, ushort oldAlarms1, ushort newAlarms1, ushort oldAlarms2, ushort newAlarms2, ushort oldStatusWord, ushort newStatusWord)
        {
            // Walks only the binary channels of the current configuration; channels whose input is
            // not 2 or 3 produce no sample.
            int idx = lastAddedBinaryChannelsIndex;
            int idxEnd = idx + lastAddedBinaryChannelsCount;
            while (idx < idxEnd)
            {
                Channel channel = RecordData.Channels[idx];
                idx++;
                ChannelMultilogger ch = lastConfig.Channels.FirstOrDefault(_ch => _ch.Number == channel.PhysicalNumber);
                if (ch == null)
                    continue;
                if (ch.Input != 2 && ch.Input != 3)
                    continue;

                ushort alarmFlag = (ushort)(1 << (channel.PhysicalNumber - 1));
                // Alarm states count only for channels with an enabled alarm, so a set bit on a
                // channel with no enabled alarm reads as false.
                bool enAlarm = (lastEnableAlarmsFlags & alarmFlag) != 0;
                bool oldAlarm1 = enAlarm && (oldAlarms1 & alarmFlag) != 0;
                bool newAlarm1 = enAlarm && (newAlarms1 & alarmFlag) != 0;
                bool oldAlarm2 = enAlarm && (oldAlarms2 & alarmFlag) != 0;
                bool newAlarm2 = enAlarm && (newAlarms2 & alarmFlag) != 0;
                ushort statusFlag = ch.Input == 2 ? SW_BIT_BINARY_INPUT_2 : SW_BIT_BINARY_INPUT_3;
                bool oldState = (oldStatusWord & statusFlag) != 0;
                bool newState = (newStatusWord & statusFlag) != 0;
                if (onChangeOnly && (oldAlarm1 == newAlarm1 && oldAlarm2 == newAlarm2 && oldState == newState))
                    continue;
                DateTime sampleTime = dateTime;
                if (!FixDateTimeForNewSample(ch.Number, ref sampleTime))
                    continue;

                BinarySample sample = new BinarySample(true, false);
                sample.ChannelId = channel.Id;
                sample.Interrupt = interrupt;
                sample.DateTime = sampleTime;
                sample.Alarm1State = newAlarm1;
                sample.Alarm2State = newAlarm2;
                sample.State = newState;
                RecordData.Samples.Add(sample);
            }
        }

        /// <summary>
        /// Reads one value row: one entry per set bit of the page channel mask, in ascending
        /// channel number. Each entry is 4 bytes, or 12 bytes in average mode (value, minimum,
        /// maximum). Afterwards dateTime advances by one interval for the next row.
        /// </summary>
        private void DecodeAnalogSamples(bool analogAverage, ref DateTime dateTime, int intervalSeconds)
        {
            int sizeAnalogSample = analogAverage ? 3 * SIZE_ANALOG_VALUE : SIZE_ANALOG_VALUE;
            // The whole row must fit before the page end. For example, 5 channels in average mode
            // need 60 bytes, so an index past the tail minus 60 is reported and the rest of the
            // page is skipped.
            int minRest = rawDataTail - sizeAnalogSample * lastPageAnalogChannelsCount;
            if (rawDataIndex > minRest)
            {
                ErrorReports.Add(new ErrorReport(rawDataIndex, ErrorCodes.CODEC_TOOMANY_ANALOGVALUES));
                rawDataIndex = rawDataTail;
                return;
            }
            int channelNumber = 1;
            ushort lastFlags = lastPageAnalogChannelsFlags;
            // The previous row's range is kept for the interrupt check before the fields are reset
            // to describe this row.
            int samplesCount = lastAddedAnalogSamplesCount;
            int samplesStart = lastAddedAnalogSamplesIndex;
            lastAddedAnalogSamplesCount = 0;
            lastAddedAnalogSamplesIndex = RecordData.Samples.Count;
            while (lastFlags > 0)
            {
                ushort channelFlag = (ushort)(1 << (channelNumber - 1));
                if ((lastFlags & channelFlag) != 0)
                {
                    int idxChannel = RecordData.Channels.FindIndex(lastAddedAnalogChannelsIndex, lastAddedAnalogChannelsCount, ch => ch.PhysicalNumber == channelNumber);
                    // A channel in the header mask with no matching added channel still takes
                    // space in the row, so its bytes are skipped.
                    if (idxChannel < 0)
                        rawDataIndex += sizeAnalogSample;
                    else
                    {
                        bool interrupt;
                        if ((lastAnalogEnableInterruptFlags & channelFlag) == 0)
                            interrupt = false;
                        else
                            if ((lastAnalogForcedInterruptFlags & channelFlag) != 0)
                                interrupt = true;
                            else
                            {
                                int channelId = RecordData.Channels[idxChannel].Id;
                                // Without a forced flag, the sample is an interrupt when the
                                // previous row has no sample for the channel or the gap differs
                                // from the interval. For example, with a 60 s interval, samples at
                                // 12:00:00 and 12:01:00 are continuous, but 12:00:00 and 12:02:00
                                // are not.
                                int idxLastSample = RecordData.Samples.FindIndex(samplesStart, samplesCount, s => s.ChannelId == channelId);
                                if (idxLastSample < 0)
                                    interrupt = true;
                                else
                                    interrupt = (dateTime - RecordData.Samples[idxLastSample].DateTime).TotalSeconds != intervalSeconds;
                            }
                        bool enAlarm = (lastEnableAlarmsFlags & channelFlag) != 0;
                        bool alarm1State = enAlarm && (lastAlarms1 & channelFlag) != 0;
                        bool alarm2State = enAlarm && (lastAlarms2 & channelFlag) != 0;

                        AnalogSample sample;
                        if (analogAverage)
                            sample = new AnalogAverageSample(true, false);
                        else
                            sample = new AnalogSample(true, false);
                        sample.ChannelId = RecordData.Channels[idxChannel].Id;
                        sample.Interrupt = interrupt;
                        sample.DateTime = dateTime;
                        sample.Alarm1State = alarm1State;
                        sample.Alarm2State = alarm2State;
                        sample.Value = new FloatAndStateCommon(rawData, rawDataIndex);
                        rawDataIndex += SIZE_ANALOG_VALUE;
                        if (sample is AnalogAverageSample)
                        {
                            (sample as AnalogAverageSample).ValueMin = new FloatAndStateCommon(rawData, rawDataIndex);
                            AnalogAverageSample avgSample = sample as AnalogAverageSample;
                            rawDataIndex += SIZE_ANALOG_VALUE;
                            avgSample.ValueMax = new FloatAndStateCommon(rawData, rawDataIndex);
                            rawDataIndex += SIZE_ANALOG_VALUE;
                        }
                        RecordData.Samples.Add(sample);
                        lastAddedAnalogSamplesCount++;
                        lastAnalogEnableInterruptFlags |= channelFlag;
                        lastAnalogForcedInterruptFlags &= (ushort)~channelFlag;
                    }
                }
                channelNumber++;
                // Clearing each visited bit ends the loop right after the highest channel in the
                // mask.
                lastFlags &= (ushort)~channelFlag;
            }
            dateTime = dateTime.AddSeconds(intervalSeconds);
        }

        /// <summary>
        /// A binary record that shares the time of the latest analog row overwrites that row's
        /// alarm states with the new alarm words, again masked by enabled alarms.
        /// </summary>
        private void FixLastAnalogSamplesAlarms(DateTime dateTime, ushort alarms1, ushort alarms2)
        {
            int idx = lastAddedAnalogSamplesIndex;
            int idxEnd = idx + lastAddedAnalogSamplesCount;
            while (idx < idxEnd)
            {
                Sample sample = RecordData.Samples[idx];
                idx++;
                if (!sample.DateTime.Equals(dateTime))
                    continue;
                int channelId = sample.ChannelId;
                int channelIdx = RecordData.Channels.FindIndex(lastAddedAnalogChannelsIndex, lastAddedAnalogChannelsCount, ch => ch.Id == channelId);
                if (channelIdx < 0)
                    continue;
                int channelNumber = RecordData.Channels[channelIdx].PhysicalNumber;
                ushort flag = (ushort)(1 << (channelNumber - 1));
                bool enAlarm = (lastEnableAlarmsFlags & flag) != 0;
                bool newAlarm1 = enAlarm && (alarms1 & flag) != 0;
                bool newAlarm2 = enAlarm && (alarms2 & flag) != 0;
                sample.Alarm1State = newAlarm1;
                sample.Alarm2State = newAlarm2;
            }
        }

        private void DecodeBinaryRecord(ref DateTime dateTime, AlarmAction action)
        {
            if (rawDataIndex > rawDataTail - SIZE_BINARY_RECORD)
            {
                ErrorReports.Add(new ErrorReport(rawDataIndex, ErrorCodes.CODEC_VALUES_OUTSIDE_BOUDS));
                rawDataIndex = rawDataTail;
                return;
            }

            // A stop ends the record: following data on the page is rejected, and every analog
            // channel is forced to start with an interrupt when recording resumes.
            bool stopRecord = action == AlarmAction.RecOffFromDevice || action == AlarmAction.RecOffFromComputer;
            if (stopRecord)
            {
                lastRecordTerminated = true;
                int idx = lastAddedAnalogChannelsIndex;
                int idxEnd = idx + lastAddedAnalogChannelsCount;
                while (idx < idxEnd)
                {
                    Channel channel = RecordData.Channels[idx];
                    idx++;
                    ushort channelFlag = (ushort)(1 << (channel.PhysicalNumber - 1));
                    lastAnalogForcedInterruptFlags |= channelFlag;
                }
            }

            dateTime = DateTimeConverts.BytesToDateTime(rawData, rawDataIndex + POS_DATA_DATE_TIME);
            ushort alarms1 = (ushort)(rawData[rawDataIndex + POS_BINARY_ALARM1] + 256 * rawData[rawDataIndex + POS_BINARY_ALARM1 + 1]);
            ushort alarms2 = (ushort)(rawData[rawDataIndex + POS_BINARY_ALARM2] + 256 * rawData[rawDataIndex + POS_BINARY_ALARM2 + 1]);
            ushort status = (ushort)(rawData[rawDataIndex + POS_DATA_STATUS_WORD] + 256 * rawData[rawDataIndex + POS_DATA_STATUS_WORD + 1]);
            // The alarm sample is written unconditionally for a stop and only on change otherwise.
            // Binary samples are always change-only and are not flagged as interrupts.
            DecodeAlarmSample(!stopRecord, dateTime, action, lastAlarms1, alarms1, lastAlarms2, alarms2, lastStatusWord, status);
            DecodeBinarySamples(true, false, dateTime, lastAlarms1, alarms1, lastAlarms2, alarms2, lastStatusWord, status);
            FixLastAnalogSamplesAlarms(dateTime, alarms1, alarms2);
            lastAlarms1 = alarms1;
            lastAlarms2 = alarms2;
            lastStatusWord = status;
            rawDataIndex += SIZE_BINARY_RECORD;
        }

        /// <summary>
        /// An analog record is 8 bytes, a part mark and a time. It only sets the timestamp for the
        /// value rows that follow it.
        /// </summary>
        private void DecodeAnalogRecord(ref DateTime dateTime)
        {
            if (rawDataIndex > rawDataTail - 8)
            {
                ErrorReports.Add(new ErrorReport(rawDataIndex, ErrorCodes.CODEC_MISSING_INTERVALVALUE));
                rawDataIndex = rawDataTail;
                return;
            }
            dateTime = DateTimeConverts.BytesToDateTime(rawData, rawDataIndex + POS_DATA_DATE_TIME);
            rawDataIndex += 8;
        }

        /// <summary>
        /// A mute record changes only the status word; the alarm sample reuses the current alarm
        /// words with the record's own old status as the previous state.
        /// </summary>
        private void DecodeMuteRecord(ref DateTime dateTime, AlarmAction action)
        {
            if (rawDataIndex > rawDataTail - SIZE_MUTE_RECORD)
            {
                ErrorReports.Add(new ErrorReport(rawDataIndex, ErrorCodes.CODEC_UNEXPECTED_MUTERECORD));
                rawDataIndex = rawDataTail;
                return;
            }
            dateTime = DateTimeConverts.BytesToDateTime(rawData, rawDataIndex + POS_DATA_DATE_TIME);
            ushort oldStatus = (ushort)(rawData[rawDataIndex + POS_MUTE_OLD_STATUS_WORD] + 256 * rawData[rawDataIndex + POS_MUTE_OLD_STATUS_WORD + 1]);
            ushort status = (ushort)(rawData[rawDataIndex + POS_DATA_STATUS_WORD] + 256 * rawData[rawDataIndex + POS_DATA_STATUS_WORD + 1]);
            DecodeAlarmSample(false, dateTime, action, lastAlarms1, lastAlarms1, lastAlarms2, lastAlarms2, oldStatus, status);
            lastStatusWord = status;
            rawDataIndex += SIZE_MUTE_RECORD;
        }

        private void DecodePage(int pageNumber, bool pageFirst)
        {
            // Each page is decoded only up to its own 4096-byte end; records never continue into
            // the next page.
            rawDataIndex = pageIndexes[pageNumber];
            rawDataTail = rawDataIndex + SIZE_RECORD_PAGE;

            DateTime dateTime;
            int intervalSeconds;
            bool analogAverage, fixedRecord;

            // DECODE HEAD
            if (BitConverter.ToUInt16(rawData, rawDataIndex + POS_HEAD_PART_MARK) == PART_MARK_HEAD_SIMPLE)
                // Simple head 
                DecodeSimpleHead(pageFirst, out dateTime, out intervalSeconds, out analogAverage, out fixedRecord);
            else
                // Extended head
                DecodeExtendedHead(pageFirst, out dateTime, out intervalSeconds, out analogAverage, out fixedRecord);

            // DECODE DATA
            bool analog = lastPageAnalogChannelsCount > 0;
            // Value rows are accepted only while analog is true: after a header of a page with
            // analog channels, or after an analog record. Binary and mute records clear it, so
            // unmarked data after them is reported and skipped 4 bytes at a time.
            do
            {
                ushort partMark = BitConverter.ToUInt16(rawData, rawDataIndex + POS_DATA_PART_MARK);
                // The end mark is checked before any part mark, so an all-0xFF word ends the page
                // even after a stop.
                if (BitConverter.ToUInt32(rawData, rawDataIndex) == FULL_MARK_RECORD_END)
                    // No more data.
                    rawDataIndex = rawDataTail;
                else if (lastRecordTerminated)
                {
                    ErrorReports.Add(new ErrorReport(rawDataIndex, ErrorCodes.CODEC_DONTCARE2_UNEXPECTEDDATA));
                    rawDataIndex = rawDataTail;
                }
                else if (partMark == PART_MARK_BINARY_RECORD)
                {
                    analog = false;
                    DecodeBinaryRecord(ref dateTime, AlarmAction.None);
                }
                else if (partMark == PART_MARK_BINARY_STOP_KEYB)
                {
                    analog = false;
                    DecodeBinaryRecord(ref dateTime, AlarmAction.RecOffFromDevice);
                }
                else if (partMark == PART_MARK_BINARY_STOP_COMP)
                {
                    analog = false;
                    DecodeBinaryRecord(ref dateTime, AlarmAction.RecOffFromComputer);
                }
                else if (partMark == PART_MARK_ANALOG_RECORD)
                {
                    analog = lastPageAnalogChannelsCount > 0;
                    DecodeAnalogRecord(ref dateTime);
                }
                else if (partMark == PART_MARK_ALARM_STOP_KEYB)
                {
                    analog = false;
                    DecodeMuteRecord(ref dateTime, AlarmAction.MuteFromDevice);
                }
                else if (partMark == PART_MARK_ALARM_STOP_COMP)
                {
                    analog = false;
                    DecodeMuteRecord(ref dateTime, AlarmAction.MuteFromComputer);
                }
                else if (analog)
                    DecodeAnalogSamples(analogAverage, ref dateTime, intervalSeconds);
                else {
                    ErrorReports.Add(new ErrorReport(rawDataIndex, ErrorCodes.CODEC_DONTCARE5_UNEXPECTEDDATA));
                    rawDataIndex += SIZE_FULL_MARK;
                }
                }
            while (rawDataIndex < rawDataTail);
        }

        /// <summary>
        /// rawDevInfo is kept for Decode and read only when decodeDevInfoRequested is true.
        /// </summary>
        public CodecMultilogger(byte[] rawData, byte[] rawConfig, byte[] rawDevInfo, byte[] rawRecInfo,
            bool decodeDevInfoRequested) : base(rawData, rawConfig, rawRecInfo)
        {
            this.rawDevInfo = rawDevInfo;
            this.decodeDevInfoRequested = decodeDevInfoRequested;
        }

        public override bool Decode()
        {
            if (!base.Decode()) return false;

            if (rawData == null)
            {
                ErrorReports.Add(new ErrorReport(0, ErrorCodes.CODEC_RECORD_NULLDATA));
                return false;
            }

            if (rawConfig == null)
            {
                ErrorReports.Add(new ErrorReport(0, ErrorCodes.CODEC_CONFIG_NULLDATA));
                return false;
            }
            // The configuration buffer must be exactly RawConfigSize bytes, because
            // DecodeExtendedHead writes into it at fixed offsets.
            if (rawConfig.Length != RawConfigSize)
            {
                ErrorReports.Add(new ErrorReport(0, ErrorCodes.CODEC_CONFIG_BADLENGTH));
                return false;
            }

            bool res = InternalDecode();

            // Device info is checked only after the record has been decoded. An invalid block
            // returns false even if the record decoded without errors.
            if (decodeDevInfoRequested)
            {
                if (rawDevInfo == null)
                {
                    ErrorReports.Add(new ErrorReport(0, ErrorCodes.CODEC_DEVINFO_NULLDATA));
                    return false;
                }
                if (rawDevInfo.Length != SIZE_RAW_INFO)
                {
                    ErrorReports.Add(new ErrorReport(0, ErrorCodes.CODEC_DEVINFO_BADLENGTH));
                    return false;
                }

                // Decode  devinfo raw record
                DeviceInfoMultilogger deviceInfo = new DeviceInfoMultilogger();
                deviceInfo.Firmware = new byte[2];
                Array.Copy(rawDevInfo, 0, deviceInfo.Firmware, 0, 2);
                deviceInfo.FirmwareX = new byte[4];
                Array.Copy(rawDevInfo, 2, deviceInfo.FirmwareX, 0, 4);
                deviceInfo.SCom = rawDevInfo[6];
                deviceInfo.NConf = rawDevInfo[7];
                deviceInfo.SetupAct = rawDevInfo[8];
                deviceInfo.Slf300mV = rawDevInfo[9];
                deviceInfo.SlfBat = rawDevInfo[10];
                deviceInfo.IntTem = new FloatAndStateCommon(rawDevInfo, 11);
                deviceInfo.AState = new byte[2];
                Array.Copy(rawDevInfo, 15, deviceInfo.AState, 0, 2);

                deviceInfo.RamOccP = rawDevInfo[17];

                deviceInfo.DeviceTime = DateTimeConverts.BytesToDateTime(rawDevInfo, 18);
                deviceInfo.Alarm1 = BitConverter.ToUInt16(rawDevInfo, 22);
                deviceInfo.Alarm2 = BitConverter.ToUInt16(rawDevInfo, 24);
                deviceInfo.MValueTS = new FloatAndStateCommon(rawDevInfo, 26);
                deviceInfo.Aux0 = rawDevInfo[30];
                deviceInfo.Aux1 = rawDevInfo[31];
                // Sixteen display values of 24 bytes each occupy offsets 32 to 415, just before
                // the two PC record times at 416 and 420.
                deviceInfo.Values = new DisplayValue[16];
                for (byte b = 0; b < deviceInfo.Values.Length; b++)
                {
                    deviceInfo.Values[b] = new DisplayValue(rawDevInfo, 32 + b * SIZE_HEAD_SIMPLE);
                }
                deviceInfo.StartPCRecTime = DateTimeConverts.BytesToDateTime(rawDevInfo, 416);
                deviceInfo.EndPCRecTime = DateTimeConverts.BytesToDateTime(rawDevInfo, 420);
                RecordData.DeviceInfo = deviceInfo;
                RecordData.RecordInfo = MSXCodec.ParseRecordInformation(rawRecordInformation); //Rinfo decoding
            }

            return res;
        }

        bool InternalDecode()
        {
            // All decoder state is reset before decoding, so calling InternalDecode again begins
            // with the same starting values; channels start with interrupts allowed and no forced
            // interrupts.
            CreatePageIndexes();

            lastAlarms1 = 0;
            lastAlarms2 = 0;
            lastStatusWord = 0;
            lastRecordTerminated = false;
            lastAddedBinaryChannelsCount = 0;
            lastAddedBinaryChannelsIndex = 0;
            lastAddedBinaryChannelsFlags = 0;
            lastAddedAnalogChannelsCount = 0;
            lastAddedAnalogChannelsIndex = 0;
            lastAddedAnalogChannelsFlags = 0;
            lastAnalogEnableInterruptFlags = 0xFFFF;
            lastAnalogForcedInterruptFlags = 0;

            lastAddedAnalogSamplesCount = 0;
            lastAddedAnalogSamplesIndex = 0;
            foreach (LastAddedSampleTime t in lastAddedSampleTimes.Values)
            {
                t.RealTime = DateTime.MinValue;
                t.ValidTime = DateTime.MinValue;
            }

            // Only the first page in sorted order builds the initial configuration, device and
            // channels. An image with no valid pages yields no device at all.
            if (pageIndexes.Count != 0)
                DecodePage(0, true);
            for (int i = 1; i < pageIndexes.Count; i++)
                DecodePage(i, false);

            // The record's time range is widened to cover every sample, including timestamps
            // shifted by FixDateTimeForNewSample.
            foreach (Sample s in RecordData.Samples)
            {
                if (s.DateTime < RecordData.MinDateTime)
                    RecordData.MinDateTime = s.DateTime;
                if (s.DateTime > RecordData.MaxDateTime)
                    RecordData.MaxDateTime = s.DateTime;
            }

                // Any error report, including one added before or during page indexing, makes the
                // decode count as failed even though its samples are kept.
                return ErrorReports.Count == 0;
            
        }

        /// <summary>
        /// Channel numbers run up to the alarm channel's physical number.
        /// </summary>
        protected override int GetMaxChannelCount => ALARM_CHANNEL_PHYSICAL_NUMBER;

        protected override int RawConfigSize => SIZE_RAW_CONFIG;

    }
}
