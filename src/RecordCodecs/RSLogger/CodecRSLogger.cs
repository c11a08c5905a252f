/*
 * Turns a raw logger record and its configuration into RecordData by opening them in an
 * RSLoggerLibrary and copying out one device, its channels and their samples. Decode runs the base
 * checks, then InternalDecode adds every existing channel except number 6 with its analog and
 * binary samples. It then adds one channel-6 channel per selected computed quantity, reopening the
 * record before each later quantity, and finally an interrupt event channel and the record's time
 * range. The TempUnitAndCompQuantitySettings setter must run before Decode to change the default
 * of Celsius with dew point only. ErrorReports is shared with the library, and InternalDecode
 * succeeds only when no report has been added by its end.
 */
using System;
using System.Collections.Generic;

using Melvitia.Configuration.Types;
using Melvitia.Errors;
using Melvitia.MSXUtils;
using Melvitia.Utils;
using Melvitia.Quantities;
using Melvitia.Types;
using Melvitia.StringUtils;
using Melvitia.DelphiToDotNetUtils;
using Melvitia.DelphiToDotNetUtils.RSLogger;

namespace Melvitia.RecordCodecs.RSLogger
{
    public class CodecRSLogger : Codec
    {

        #region Constants

        private const int CHANNELS_MAX_COUNT = 6;
        private const int SIZE_RAW_CONFIG = 512;

        /// <summary>
        /// Channel number 5 is the difference channel, but only while the configuration's
        /// DiffChannel flag is set; its alarm limits get special handling in DecodeAnalogSample.
        /// </summary>
        private const int CHANNEL_DIFFERENCE = 5;
        /// <summary>
        /// Channel number 6 carries the computed humidity quantity; it is left out of the first
        /// pass and decoded once per selected computed quantity, each time as a new channel.
        /// </summary>
        private const int CHANNEL_COMP_HUM = 6;

        #endregion

        #region Fields

        /// <summary>
        /// Firmware version handed to OpenRecord only when record information is absent or invalid;
        /// the constructor taking rawRecInfo sets it to 0.
        /// </summary>
        private int fw;
        /// <summary>
        /// Device info block parsed by SetUpDeviceInfo, which accepts exactly 32 bytes.
        /// </summary>
        private byte[] rawDevInfo;
        /// <summary>
        /// When true, Decode parses the device info block after InternalDecode, whether or not
        /// decoding succeeded.
        /// </summary>
        private bool decodeDeviceInfoRequested;
        #endregion

        #region Constructor

        /// <summary>
        /// For callers without record information: rawRecordInformation stays null, so
        /// InternalDecode opens the record with fw and the current time.
        /// </summary>
        public CodecRSLogger(byte[] rawData, byte[] rawConfig, int fw, byte[] rawDevInfo, bool decodeDeviceInfoRequested)
            : this(rawData, rawConfig, fw, null, rawDevInfo, decodeDeviceInfoRequested)
        {
        }

        /// <summary>
        /// For callers with record information; fw is 0 and is used only if that information is
        /// null or fails its IsValid check.
        /// </summary>
        public CodecRSLogger(byte[] rawData, byte[] rawConfig, byte[] rawRecInfo, byte[] rawDevInfoBlock, bool decodeDeviceInfoRequested)
            : this(rawData, rawConfig, 0, rawRecInfo, rawDevInfoBlock, decodeDeviceInfoRequested)
        {
        }

        private CodecRSLogger(byte[] rawData, byte[] rawConfig, int fw, byte[] rawRecInfo, byte[] rawDevInfoBlock, bool decodeDeviceInfoRequested)
            : base(rawData, rawConfig, rawRecInfo)
        {
            this.fw = fw;
            this.rawDevInfo = rawDevInfoBlock;
            this.decodeDeviceInfoRequested = decodeDeviceInfoRequested;
        }

        /// <summary>
        /// True means Fahrenheit; the default is Celsius, so false.
        /// </summary>
        private bool recordTempUnit = GetRecordTempUnit(TemperatureUnitEnum.Celsius);
        /// <summary>
        /// Computed quantity codes from GetRecordCompQuan, kept unique and in ascending order; the
        /// default holds only dew point, code 0.
        /// </summary>
        private List<int> recordCompQuans = new List<int>() {GetRecordCompQuan(ComputedQuantitiesEnum.DewPointComputedQuantityType)};
        /// <summary>
        /// Write-only; assigning it replaces both the unit flag and the whole list of computed
        /// quantity codes, so it has to be set before Decode to take effect.
        /// </summary>
        public Melvitia.Configuration.Types.TempUnitAndCompQuantitySettings TempUnitAndCompQuantitySettings
        {
            set
            {
                this.recordTempUnit = GetRecordTempUnit(value.TemperatureUnit);
                this.recordCompQuans.Clear();
                HashSet<int> tempSet = new HashSet<int>();
                foreach (ComputedQuantitiesEnum computedQuantity in value.ComputedQuantities)
                {
                    int recordCompQuan = GetRecordCompQuan(computedQuantity);
                    // Codes of -1 are dropped, and the HashSet drops repeats. Example: HeatIndex,
                    // DewPoint, HeatIndex gives codes 3, 0, 3, kept as 3, 0.
                    if (recordCompQuan >= 0 && tempSet.Add(recordCompQuan))
                        this.recordCompQuans.Add(recordCompQuan);
                }
                // Ascending order fixes the decode order and which quantity comes first: 3, 0
                // becomes 0, 3, so dew point is decoded first. An empty set of quantities leaves
                // the list empty, and then no channel 6 is decoded.
                this.recordCompQuans.Sort((int x, int y) => x.CompareTo(y));
            }
        }

        #endregion

        /// <summary>
        /// Reads a fixed layout: bytes 0-7 and 8-15 are DateTime binary values in the platform byte
        /// order, byte 16 is the minute, 17 the hour and 18 the day; bytes 19 to 31 are not read.
        /// On a null or wrongly sized block it records an error report and sets no device info.
        /// </summary>
        private bool SetUpDeviceInfo()
        {

            if (rawDevInfo == null)
            {
                ErrorReports.Add(new ErrorReport(0, ErrorCodes.REPORT_ERROR_UNABLE_TO_GET_DEVICE_INFO));
                return false;
            }

            if (rawDevInfo.Length != 32)
            {
                ErrorReports.Add(new ErrorReport(0, ErrorCodes.REPORT_ERROR_INVALID_DEVICE_INFO));
                return false;
            }

            DeviceInfoRSLogger devInfoRS = new DeviceInfoRSLogger();

            // DevTime
            devInfoRS.DateTimeInDevice = DateTime.FromBinary(BitConverter.ToInt64(rawDevInfo, 0));

            // CsTime
            devInfoRS.DateTimeInCommService = DateTime.FromBinary(BitConverter.ToInt64(rawDevInfo, 8));

            // LogDay
            devInfoRS.AutomaticStartDay = rawDevInfo[18];

            // LogHour
            devInfoRS.AutomaticStartHour = rawDevInfo[17];

            // LogMin
            devInfoRS.AutomaticStartMinute = rawDevInfo[16];

            RecordData.DeviceInfo = devInfoRS;

            return true;
        }

        public override bool Decode()
        {
            if (!base.Decode())
                return false;

            // Device info is decoded after the record, and its errors and return value do not
            // change ret, which is already fixed.
            bool ret = InternalDecode();

            if (decodeDeviceInfoRequested)
                SetUpDeviceInfo();
            
            return ret;
        }

        /// <summary>
        /// Every unit other than Fahrenheit, Celsius included, maps to false.
        /// </summary>
        private static bool GetRecordTempUnit(TemperatureUnitEnum temperatureUnit)
        {
            return (temperatureUnit == TemperatureUnitEnum.Fahrenheit);
        }

        /// <summary>
        /// Codes 0 to 4 are what library.RecordCompQuan receives and what the settings list sorts
        /// by; any other quantity gives -1, which the settings setter skips.
        /// </summary>
        private static int GetRecordCompQuan(ComputedQuantitiesEnum computedQuantity)
        {
            switch (computedQuantity)
            {
                case ComputedQuantitiesEnum.WindChillComputedQuantityType:
                    return 4;
                case ComputedQuantitiesEnum.HeatIndexComputedQuantityType:
                    return 3;
                case ComputedQuantitiesEnum.AbsHumidityComputedQuantityType:
                    return 2;
                case ComputedQuantitiesEnum.MixRatioComputedQuantityType:
                    return 1;
                case ComputedQuantitiesEnum.DewPointComputedQuantityType:
                    return 0;
                default:
                    return -1;
            }
        }

        private static bool IsDifferenceChannel(RSLoggerLibrary library, LibChannelConfiguration lChanConf)
            => library.Configuration.DiffChannel && lChanConf.ChanNumber == CHANNEL_DIFFERENCE;

        private static bool IsComputedHumidityChannel(RSLoggerLibrary library, LibChannelConfiguration lChanConf)
            => library.Configuration.DPChannel && lChanConf.ChanNumber == CHANNEL_COMP_HUM;

        /// <summary>
        /// True for the channel-6 entry only while the library is currently set to dew point, code
        /// 0; decides whether channel-6 alarms are evaluated.
        /// </summary>
        private static bool IsDewPointChannel(RSLoggerLibrary library, LibChannelConfiguration lChanConf)
            => IsComputedHumidityChannel(library, lChanConf) &&
                library.RecordCompQuan == GetRecordCompQuan(ComputedQuantitiesEnum.DewPointComputedQuantityType);

        /// <summary>
        /// Channel Ids are assigned sequentially from the last added channel, so the first channel
        /// gets 1; this relies on Channels holding channels in the order they were added.
        /// </summary>
        private int GetLastChannelId()
        {
            int count = RecordData.Channels.Count;
            if (count <= 0)
                return 0;
            return RecordData.Channels[count - 1].Id;
        }

        /// <summary>
        /// Adds the single logger device with Id 1, which every channel built here references as
        /// DeviceId. The description is cut at its stored length and stripped of trailing NULs and
        /// whitespace.
        /// </summary>
        private void DecodeDevice(RSLoggerLibrary library)
        {
            LibConfiguration lConf = library.Configuration;
            DeviceTypes models = new DeviceTypes();
            Device device = new Device()
            {
                Id = 1,
                Type = DevType.Logger,
                KindActual = lConf.DeviceType,
                KindUnique = lConf.DeviceType,
                SerialNumber = lConf.SerialNumber,
                ModelName = models.GetName((ushort)lConf.DeviceType),
                Description = StringHelper.GetTerminatedString(lConf.Description, 0, lConf.DescriptionLen).TrimEnd('\0').TrimEnd()
            };
            this.RecordData.Devices.Add(device);
        }

        /// <summary>
        /// Builds and appends a channel from one configuration entry, returning null and adding
        /// nothing when the entry does not exist.
        /// </summary>
        private Channel DecodeAnalogOrBinaryChannel(LibChannelConfiguration lChanConf)
        {
            if (!lChanConf.ChanExists)
                return null;

            Channel channel;

            // The low four bits of ChanType select the kind, and 7 means binary. Example: 0x17 &
            // 15 = 7 gives a binary channel, while 0x12 & 15 = 2 gives an analog one.
            if ((lChanConf.ChanType & 15) == 7)
            {
                channel = new BinaryChannel();
                BinaryChannel recChanBin = (channel as BinaryChannel);
                recChanBin.SignalName = "";
                recChanBin.StateLTitle = StringHelper.GetTerminatedString(lChanConf.ChanBinOffDescription, 0, lChanConf.ChanBinOffDescriptionLen).TrimEnd('\0').TrimEnd();
                recChanBin.StateHTitle = StringHelper.GetTerminatedString(lChanConf.ChanBinOnDescription, 0, lChanConf.ChanBinOnDescriptionLen).TrimEnd('\0').TrimEnd();
                // State titles that are empty or longer than 8 characters fall back to OFF and ON.
                if (recChanBin.StateLTitle == "" || recChanBin.StateLTitle.Length > 8)
                    recChanBin.StateLTitle = "OFF";
                if (recChanBin.StateHTitle == "" || recChanBin.StateHTitle.Length > 8)
                    recChanBin.StateHTitle = "ON";
            }
            else
            {
                channel = new AnalogChannel();
                AnalogChannel recChanAn = (channel as AnalogChannel);
                // Numbers above 4, such as the difference channel 5 and computed channel 6, are
                // marked computed.
                recChanAn.IsComputed = lChanConf.ChanNumber > 4;
                recChanAn.IsAverage = false;
                recChanAn.QuantityName = "";
                recChanAn.QuantityUnit = StringHelper.GetTerminatedString(lChanConf.ChanUnit, 0, lChanConf.ChanUnitLen).TrimEnd('\0').TrimEnd();
                recChanAn.QuantityDecs = (byte)lChanConf.ChanDecimalPlaces;
            }

            // Id is the last channel's Id plus one, so the channel must be appended right after to
            // keep the sequence.
            channel.Id = GetLastChannelId() + 1;
            channel.DeviceId = 1;
            channel.DeviceType = DevType.Logger;
            channel.PhysicalNumber = lChanConf.ChanNumber;
            channel.InputNumber = -1;
            channel.Description = StringHelper.GetTerminatedString(lChanConf.ChanDescription, 0, lChanConf.ChanDescriptionLen).TrimEnd('\0').TrimEnd();
            this.RecordData.Channels.Add(channel);

            return channel;
        }

        /// <summary>
        /// mapChannels runs parallel to RecordChannelsConfiguration: index i holds the channel
        /// built from entry i, or null for channel 6 and for entries that do not exist. The sample
        /// decoders use this index both to find the channel and to pick the value at the same index
        /// in each sample record.
        /// </summary>
        private void DecodeNonComputedHumidityChannels(RSLoggerLibrary library, out Channel[] mapChannels)
        {
            List<LibChannelConfiguration> lChanConfs = library.RecordChannelsConfiguration;
            int channels = lChanConfs.Count;
            mapChannels = new Channel[channels];
            for (int i = 0; i < channels; i++)
            {
                LibChannelConfiguration lChanConf = lChanConfs[i];
                if (lChanConf.ChanNumber != CHANNEL_COMP_HUM)
                    mapChannels[i] = DecodeAnalogOrBinaryChannel(lChanConf);
                else
                    mapChannels[i] = null;
            }
        }

        /// <summary>
        /// Uses the last existing entry numbered 6, if any, and reports whether a channel was
        /// added; it is called once per computed quantity, so each pass appends a fresh channel
        /// with the next Id.
        /// </summary>
        private bool DecodeComputedHumidityChannel(RSLoggerLibrary library)
        {
            List<LibChannelConfiguration> lChanConfs = library.RecordChannelsConfiguration;
            int channelIndex = lChanConfs.FindLastIndex((LibChannelConfiguration x) => x.ChanNumber == CHANNEL_COMP_HUM && x.ChanExists);
            if (channelIndex >= 0)
            {
                DecodeAnalogOrBinaryChannel(lChanConfs[channelIndex]);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Appends one analog sample for one channel, taken from one sample record. Interrupt code
        /// 1 marks an interrupt and 2 a fluctuation; times are OLE Automation dates.
        /// </summary>
        private void DecodeAnalogSample(RSLoggerLibrary library, LibChannelConfiguration lChanConf, LibAnalogSample lSample,
            int channelID, int valueIndex)
        {
            AnalogSample sample = new AnalogSample(true, true);
            sample.ChannelId = channelID;
            sample.Interrupt = (lSample.Interrupt == 1);
            sample.Fluctuation = (lSample.Interrupt == 2);
            sample.DateTime = DateTime.FromOADate(lSample.Time);
            float value = (float)lSample.ChannelsValue[valueIndex];
            bool isValid;
            // A value is valid when it converts to an Int32 above -99999999; -99999999 itself and
            // anything outside the Int32 range are invalid. Invalid values are stored as 1.0 with
            // the SensorFailed state.
            try
            {
                int val = Convert.ToInt32(lSample.ChannelsValue[valueIndex]);
                isValid = (val > -99999999);
            }
            catch (OverflowException)
            {
                isValid = false;
            }
            sample.Value = isValid
                ? new FloatAndStateCommon(value, Utils.ConvertUtils.FloatStateEnum.FloatValue)
                : new FloatAndStateCommon(1.0f, Utils.ConvertUtils.FloatStateEnum.SensorFailed);

            bool alarmState1, alarmState2;
            // Alarms are computed only for alarm-enabled channels. A channel-6 sample gets alarms
            // only when it carries dew point or when only one computed quantity is selected;
            // otherwise both states stay false.
            if (lChanConf.ChanAlarm)
            {
                bool diffChan = IsDifferenceChannel(library, lChanConf);
                bool compHumidityChan = IsComputedHumidityChannel(library, lChanConf);
                bool dewPointChan = IsDewPointChannel(library, lChanConf);
                if (!compHumidityChan || dewPointChan || (this.recordCompQuans.Count == 1))
                {
                    if (isValid)
                    {
                        float lowAlarmValue = (float)lChanConf.ChanAlarmL;
                        float highAlarmValue = (float)lChanConf.ChanAlarmH;
                        // For the difference channel in a Fahrenheit record, both limits go
                        // through a Fahrenheit-to-Celsius conversion and back, with the extra flag
                        // set, before comparing; other channels compare against the stored limits.
                        if (recordTempUnit && diffChan)
                        {
                            lowAlarmValue = UnitConverter.ConvertValue(
                                lowAlarmValue, TemperatureUnitEnum.Fahrenheit, TemperatureUnitEnum.Celsius);
                            lowAlarmValue = UnitConverter.ConvertValue(
                                lowAlarmValue, TemperatureUnitEnum.Celsius, TemperatureUnitEnum.Fahrenheit, true);
                            highAlarmValue = UnitConverter.ConvertValue(
                                highAlarmValue, TemperatureUnitEnum.Fahrenheit, TemperatureUnitEnum.Celsius);
                            highAlarmValue = UnitConverter.ConvertValue(
                                highAlarmValue, TemperatureUnitEnum.Celsius, TemperatureUnitEnum.Fahrenheit, true);
                        }
                        // Limits are inclusive: with a low limit of 10, a value of 10 raises the
                        // low alarm.
                        alarmState1 = (value <= lowAlarmValue);
                        alarmState2 = (value >= highAlarmValue);
                    }
                    else
                    {
                        // An invalid reading sets both alarm states whenever alarms apply.
                        alarmState1 = true;
                        alarmState2 = true;
                    }
                }
                else
                {
                    alarmState1 = false;
                    alarmState2 = false;
                }
            }
            else
            {
                alarmState1 = false;
                alarmState2 = false;
            }
            sample.AlarmLoState = alarmState1;
            sample.AlarmHiState = alarmState2;
            this.RecordData.Samples.Add(sample);
        }

        /// <summary>
        /// Emits one BinarySample per binary channel for each binary sample record, using
        /// mapChannels to find which indexes are binary.
        /// </summary>
        private void DecodeBinarySamples(RSLoggerLibrary library, Channel[] mapChannels)
        {

            int channels = library.RecordChannelsConfiguration.Count;

            List<LibBinarSample> lSamples = library.BinarSamples;
            int samples = lSamples.Count;
            if (samples > 0)
            {
                DateTime[] lastDateTime = new DateTime[channels];
                DateTime[] curDateTime = new DateTime[channels];
                for (int i = 0; i < channels; i++)
                {
                    lastDateTime[i] = DateTime.MinValue;
                    curDateTime[i] = DateTime.MinValue;
                }
                for (int j = 0; j < samples; j++)
                {
                    LibBinarSample lSample = lSamples[j];

                    bool interrupt = lSample.Interrupt == 1;
                    bool fluctuation = lSample.Interrupt == 2;
                    DateTime sampleTime = DateTime.FromOADate(lSample.Time);

                    for (int z = 0; z < channels; z++)
                    {
                        Channel channel = mapChannels[z];
                        if (channel is BinaryChannel)
                        {
                            bool chanVal = lSample.ChannelsValue[z];
                            // Repeated timestamps are spread out: curDateTime keeps the raw time
                            // last seen at this index, and lastDateTime keeps the last time
                            // emitted. Example with one binary channel: three records all at
                            // 10:00:00 give 10:00:00, 10:00:00.100 and 10:00:00.200.
                            if (!sampleTime.Equals(curDateTime[z]))
                            {
                                lastDateTime[z] = sampleTime;
                                curDateTime[z] = sampleTime;
                            }
                            else
                            {
                                lastDateTime[z] = lastDateTime[z].AddMilliseconds(100);
                                sampleTime = lastDateTime[z];
                            }
                            BinarySample sample = new BinarySample(false, true);
                            sample.ChannelId = channel.Id;
                            sample.Interrupt = interrupt;
                            sample.Fluctuation = fluctuation;
                            sample.DateTime = sampleTime;
                            sample.State = chanVal;
                            RecordData.Samples.Add(sample);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For each analog record, every analog channel in the map gets the value at its own index.
        /// All binary samples are appended afterwards, so samples are grouped by kind rather than
        /// interleaved in time.
        /// </summary>
        private void DecodeNonComputedHumiditySamples(RSLoggerLibrary library, Channel[] mapChannels)
        {
            List<LibChannelConfiguration> lChanConfs = library.RecordChannelsConfiguration;
            int channels = lChanConfs.Count;
            List<LibAnalogSample> lSamples = library.AnalogSamples;
            foreach (LibAnalogSample lSample in lSamples)
            {
                for (int i = 0; i < channels; i++)
                {
                    Channel channel = mapChannels[i];
                    if (channel is AnalogChannel)
                        DecodeAnalogSample(library, lChanConfs[i], lSample, channel.Id, i);
                }
            }
            DecodeBinarySamples(library, mapChannels);
        }

        /// <summary>
        /// Takes its channel Id from the last added channel, so it must run right after
        /// DecodeComputedHumidityChannel; when no existing channel-6 entry is found, neither method
        /// adds anything.
        /// </summary>
        private void DecodeComputedHumiditySamples(RSLoggerLibrary library)
        {
            List<LibChannelConfiguration> lChanConfs = library.RecordChannelsConfiguration;
            int channelIndex = lChanConfs.FindLastIndex((LibChannelConfiguration x) => x.ChanNumber == CHANNEL_COMP_HUM && x.ChanExists);
            if (channelIndex >= 0)
            {
                int channelID = GetLastChannelId();
                List<LibAnalogSample> lSamples = library.AnalogSamples;
                foreach (LibAnalogSample lSample in lSamples)
                    DecodeAnalogSample(library, lChanConfs[channelIndex], lSample, channelID, channelIndex);
            }
        }

        /// <summary>
        /// Each analog interrupt span becomes an InterruptSample on the given channel, with before
        /// and after times and a cause converted from the library's integer code.
        /// </summary>
        private void AddSpecialAnalogInterruptSample(RSLoggerLibrary lib, int channelID)
        {
            List<LibAnalogInterrupt> lEvents = lib.AnalogInterrupts;
            foreach (LibAnalogInterrupt lEvent in lEvents)
            {
                InterruptSample recSample = new InterruptSample();
                recSample.ChannelId = channelID;
                recSample.Interrupt = true;
                recSample.Fluctuation = false;
                recSample.DateTimeBefore = DateTime.FromOADate(lEvent.BeginTime);
                recSample.DateTimeAfter = DateTime.FromOADate(lEvent.EndTime);
                recSample.Cause = InterruptCause.FromInt(lEvent.Cause);
                this.RecordData.Samples.Add(recSample);
            }
        }

        private void AddSpecialBinarInterruptSample(RSLoggerLibrary lib, int channelID)
        {
            List<LibBinarInterrupt> lEvents = lib.BinarInterrupts;
            foreach (LibBinarInterrupt lEvent in lEvents)
            {
                InterruptSample recSample = new InterruptSample();
                recSample.ChannelId = channelID;
                recSample.Interrupt = true;
                recSample.Fluctuation = false;
                recSample.DateTimeBefore = DateTime.FromOADate(lEvent.BeginTime);
                // An end time that DateTime.FromOADate cannot convert is replaced by OLE date 0
                // instead of aborting the decode.
                try
                {
                    recSample.DateTimeAfter = DateTime.FromOADate(lEvent.EndTime);
                }
                catch
                {
                    recSample.DateTimeAfter = DateTime.FromOADate(0);
                }
                recSample.Cause = InterruptCause.Binary;
                this.RecordData.Samples.Add(recSample);
            }
        }

        /// <summary>
        /// Only moves MinDateTime down and MaxDateTime up from the values they already hold;
        /// interrupt samples are skipped.
        /// </summary>
        private void SetMaxAndMinTimeValue()
        {
            foreach (Sample recSample in this.RecordData.Samples)
            {
                if (recSample is InterruptSample)
                    continue;
                if (recSample.DateTime < RecordData.MinDateTime)
                    RecordData.MinDateTime = recSample.DateTime;
                if (recSample.DateTime > RecordData.MaxDateTime)
                    RecordData.MaxDateTime = recSample.DateTime;
            }
        }

        /// <summary>
        /// Runs the full decode inside one library instance, which is disposed at the end, even on
        /// an early return.
        /// </summary>
        private bool InternalDecode()
        {

            using (RSLoggerLibrary library = new RSLoggerLibrary())
            {

                // Sharing the list lets library errors count against the final result.
                library.ErrorReports = this.ErrorReports;
                this.RecordData.RecordInfo = MSXCodec.ParseRecordInformation(rawRecordInformation);

                // A copy, because the loop below consumes it with RemoveAt; the field stays intact
                // for later decodes.
                List<int> recordCompQuans = new List<int>();
                for (int i = 0; i < this.recordCompQuans.Count; i++)
                    recordCompQuans.Add(this.recordCompQuans[i]);

                library.RecordTempUnit = this.recordTempUnit;
                // The first selected code, or dew point when none is selected.
                library.RecordCompQuan = recordCompQuans.Count > 0 ? recordCompQuans[0]
                    : GetRecordCompQuan(ComputedQuantitiesEnum.DewPointComputedQuantityType);
                // Captured once, so reopening for later quantities uses the same time.
                DateTime decodeTime = DateTime.Now;

                #region Open and decode

                // Without valid record information, the record is opened with fw and decodeTime;
                // otherwise it is opened with the firmware version and download time from that
                // information.
                if (rawRecordInformation == null || !this.RecordData.RecordInfo.IsValid)
                {
                    if (!library.OpenRecord(rawData, rawConfig, fw, decodeTime))
                        return false;
                }
                else if (!library.OpenRecord(rawData, rawConfig, 
                    RecordData.RecordInfo.FirmwareVersion, RecordData.RecordInfo.DownloadTime))
                    return false;

                DecodeDevice(library);

                // Non-computed channels are added first, so their Ids come before every channel-6
                // copy and the event channel.
                DecodeNonComputedHumidityChannels(library, out var mapChannels);
                DecodeNonComputedHumiditySamples(library, mapChannels);

                // One pass per selected code. Example with codes 0, 3: the first pass uses the
                // initial open with code 0, adds a channel 6 and its samples, then switches to 3
                // and reopens the record. The second pass adds another channel 6 under code 3, and
                // the loop ends. No reopen follows the last pass.
                while (recordCompQuans.Count > 0)
                {

                    if (DecodeComputedHumidityChannel(library))
                    {
                        int lastChannel = RecordData.Channels.Count;
                        if (lastChannel > 0)
                            RecordData.Channels[lastChannel - 1].PhysicalNumber = CHANNEL_COMP_HUM;
                    }
                    
                    // Called even when no channel was added; in that case it finds no entry and
                    // adds nothing.
                    DecodeComputedHumiditySamples(library);

                    recordCompQuans.RemoveAt(0);

                    if (recordCompQuans.Count > 0)
                    {
                        library.RecordCompQuan = recordCompQuans[0];
                        
                        if (rawRecordInformation == null || !RecordData.RecordInfo.IsValid)
                        {
                            if (!library.OpenRecord(rawData, rawConfig, fw, decodeTime))
                                return false;
                        }
                        else if (!library.OpenRecord(rawData, rawConfig, 
                            RecordData.RecordInfo.FirmwareVersion, RecordData.RecordInfo.DownloadTime))
                            return false;
                    }
                }

                #endregion
                #region Handle Special Data

                // One event channel with physical number 11 is always appended last, and both
                // kinds of interrupt samples attach to it through its Id.
                RecordData.Channels.Add(new EventChannel
                {
                    Id = GetLastChannelId() + 1,
                    DeviceId = 1,
                    DeviceType = DevType.Logger,
                    PhysicalNumber = 11,
                    InputNumber = -1,
                    Description = "Interrupt channel",
                });

                AddSpecialAnalogInterruptSample(library, GetLastChannelId());
                AddSpecialBinarInterruptSample(library, GetLastChannelId());

                #endregion
                SetMaxAndMinTimeValue();
            }

            // Any error report, including ones added by the library, makes the decode fail.
            return (this.ErrorReports.Count == 0);
        }

        protected override int GetMaxChannelCount => CHANNELS_MAX_COUNT;

        protected override int RawConfigSize => SIZE_RAW_CONFIG;
    }
}
