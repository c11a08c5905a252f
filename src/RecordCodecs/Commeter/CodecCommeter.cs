/*
 * Turns a Commeter recording, given as raw data, configuration and record-info bytes, into
 * RecordData holding one device, one analog channel per existing configured channel, one event
 * channel for interrupts, and their samples. Decode runs the base checks first, then
 * InternalDecode opens the record through CommeterDLibrary and fills the device, channels, analog
 * samples, interrupt samples and time bounds in that order. DecodeChannels builds mapChannels, and
 * DecodeAnalogSamples uses it to match each sample value index to its channel. Channel ids come
 * from one counter shared by reference, so the interrupt channel takes the next free id. Setting
 * TempUnitAndCompQuantitySettings before Decode switches temperature-like values, alarm limits and
 * units from Celsius to Fahrenheit.
 */
using System;
using System.Collections.Generic;
using Melvitia.Configuration.Types;
using Melvitia.MSXUtils;
using Melvitia.Utils;
using DelphiToDotNetUtils;
using Melvitia.Quantities;
using Melvitia.Types;
using Melvitia.StringUtils;
using Melvitia.Device;
using Melvitia.RecordCodecs.Multilogger;

namespace Melvitia.RecordCodecs.Commeter
{
    /// <summary>
    /// Record decoder for Commeter (LibD)
    /// </summary>
    public class CodecCommeter : Codec
    {
        private const Int32 CHANNELS_MAX_COUNT = 6;
        private const Int32 SIZE_RAW_CONFIG = 256;
        
        /// <summary>
        /// True means values are written in Fahrenheit; the default of Celsius gives false, so
        /// values stay unconverted.
        /// </summary>
        private Boolean recordTempUnit = GetRecordTempUnit(TemperatureUnitEnum.Celsius);
        
        public CodecCommeter(Byte[] rawData, Byte[] rawConfig, Byte[] rawRecInfo)
            : base(rawData, rawConfig, rawRecInfo)
        {
        }

        /// <summary>
        /// Write-only, and read only while decoding, so it must be set before Decode to change the
        /// output.
        /// </summary>
        public TempUnitAndCompQuantitySettings TempUnitAndCompQuantitySettings
        {
            set { recordTempUnit = GetRecordTempUnit(value.TemperatureUnit); }
        }

        /// <see cref="Codec.Decode"/>
        public override Boolean Decode()
        {
            // InternalDecode runs only after the base decode succeeds.
            if (!base.Decode())
                return false;

            return InternalDecode();
        }

        #region private methods

        /// <summary>
        /// Only Fahrenheit gives true; every other unit keeps the device's Celsius values.
        /// </summary>
        private static Boolean GetRecordTempUnit(TemperatureUnitEnum temperatureUnit)
        {
            return temperatureUnit == TemperatureUnitEnum.Fahrenheit;
        }

        /// <summary>
        /// Depth and Difference channels count as temperature here, so they are converted and
        /// labelled "°F" too.
        /// </summary>
        private static Boolean IsTemperatureChannel(LibDChannelConfiguration lChanConf)
        {
            switch (lChanConf.ChanType)
            {
                case (int)DeviceChannelTypes.Temperature:
                case (int)DeviceChannelTypes.Depth:
                case (int)DeviceChannelTypes.Difference: return true;
                default: return false;
            }
        }

        /// <summary>
        /// The result is passed to every UnitConverter.ConvertValue call for a channel.
        /// </summary>
        private static Boolean IsDifferenceChannel(LibDChannelConfiguration lChanConf)
        {
            return lChanConf.ChanType == (int)DeviceChannelTypes.Difference;
        }

        private void DecodeDevices(LibDConfiguration configuration, Int32 deviceID)
        {
            DeviceTypes deviceTypes = new DeviceTypes();
            // KindUnique adds 7 * 256 to the device type, e.g. type 5 gives 5 + 1792 = 1797.
            // Description reads at most DescriptionLen characters, capped at 255, then trailing
            // NULs and spaces are trimmed.
            Device device = new Device
            {
                Id = deviceID,
                Type = DevType.MultiLogger,
                KindActual = configuration.DeviceType,
                KindUnique = configuration.DeviceType + 7 * 256,
                SerialNumber = configuration.SerialNumber,
                ModelName = deviceTypes.GetName((UInt16)configuration.DeviceType),
                Description = StringHelper.GetTerminatedString(configuration.Description, 0, configuration.DescriptionLen, 255).TrimEnd(new char[] { '\0' }).TrimEnd()
            };

            RecordData.Devices.Add(device);
        }

        private void DecodeChannels(Int32 deviceID,
                                    List<LibDChannelConfiguration> channelsconfiguration,
                                    ref Int32 channelID,
                                    Int32 channelsCount,
                                    ref Channel[] mapChannels)
        {
            // Index i is the position in the configuration list; mapChannels[i] and each sample's
            // ChannelsValue[i] use the same index.
            for (Int32 i = 0; i < channelsCount; i++)
            {
                LibDChannelConfiguration configuration = channelsconfiguration[i];

                if (configuration.ChanExists)
                {
                    // Only existing channels take an id, so ids stay contiguous: if only entries 0
                    // and 2 exist, they get ids 1 and 2.
                    channelID++;
                    
                    // IsComputed is false only for Temperature, Pressure and Level channels. The
                    // configured unit string is replaced by "°F" only when Fahrenheit output is on
                    // and the channel is temperature-like.
                    AnalogChannel analogChannel = new AnalogChannel
                    {
                        Id = channelID, 
                        DeviceId = deviceID,
                        DeviceType = DevType.MultiLogger,
                        PhysicalNumber = configuration.ChanNumber,
                        InputNumber = -1,
                        Description = StringHelper.GetTerminatedString(configuration.ChanDescription, 0, configuration.ChanDescriptionLen, 255).TrimEnd(new char[] { '\0' }).TrimEnd(),
                        IsComputed = !((configuration.ChanType == (int)DeviceChannelTypes.Temperature) || (configuration.ChanType == (int)DeviceChannelTypes.Pressure) || (configuration.ChanType == (int)DeviceChannelTypes.Level)),
                        IsAverage = false,
                        QuantityName = String.Empty,
                        QuantityUnit = (recordTempUnit && IsTemperatureChannel(configuration)) ? "°F" : StringHelper.GetTerminatedString(configuration.ChanUnit, 0, configuration.ChanUnitLen, 255).TrimEnd(new char[] { '\0' }).TrimEnd(),
                        QuantityDecs = (Byte)configuration.ChanDecimalPlaces
                    };

                    RecordData.Channels.Add(analogChannel);
                    mapChannels[i] = analogChannel;
                }
                else
                {
                    // A null slot makes DecodeAnalogSamples skip this index, because null is not
                    // an AnalogChannel.
                    mapChannels[i] = null;
                }
            }
        }

        private void DecodeAnalogSamples(CommeterDLibrary lib,
                                         Int32 channelsCount,
                                         Channel[] mapChannels,
                                         List<LibDChannelConfiguration> channelsconfiguration)
        {
            // Samples are added sample by sample, each followed by one entry per existing channel.
            foreach (LibDAnalogSample sample in lib.AnalogSamples)
            {
                for (Int32 i = 0; i < channelsCount; i++)
                {
                    Channel channel = mapChannels[i];

                    if (channel is AnalogChannel)
                    {
                        AnalogSample analogSample = new AnalogSample(true, true);
                        LibDChannelConfiguration configuration = channelsconfiguration[i];
                        Boolean isTemperatureChannel = IsTemperatureChannel(configuration);
                        Boolean isDifferenceChannel = IsDifferenceChannel(configuration);

                        analogSample.ChannelId = channel.Id;
                        // Interrupt and Fluctuation test the same field against two different
                        // states, so at most one of them is set.
                        analogSample.Interrupt = (sample.Interrupt == (Int32)Commeter.Library.LibDAnalogSampleState.SAVED_PROG_INTERRUPT);
                        analogSample.Fluctuation = (sample.Interrupt == (Int32)Commeter.Library.LibDAnalogSampleState.FLUMAG);
                        // The library time is an OLE Automation date, which is days as a double.
                        analogSample.DateTime = DateTime.FromOADate(sample.Time);

                        Single value = (Single)sample.ChannelsValue[i];
                        
                        Boolean isValid;
                        try
                        {
                          // The value is rounded to an integer. A value at or below -99999999 is
                          // invalid, and a value outside the Int32 range throws and is also
                          // treated as invalid.
                          isValid = Convert.ToInt32(sample.ChannelsValue[i]) > -99999999;
                        }
                        catch (OverflowException)
                        {
                          isValid = false;
                        }

                        // Only valid values are converted, so invalid readings are never changed.
                        if (isValid && recordTempUnit && isTemperatureChannel)
                        {
                            value = UnitConverter.ConvertValue(value, TemperatureUnitEnum.Celsius, TemperatureUnitEnum.Fahrenheit, isDifferenceChannel);
                        }

                        // An invalid reading is stored as +1 with the SensorFailed state instead
                        // of its raw value.
                        analogSample.Value = isValid ? new FloatAndStateCommon(value, Utils.ConvertUtils.FloatStateEnum.FloatValue)
                                                     : new FloatAndStateCommon(+1, Utils.ConvertUtils.FloatStateEnum.SensorFailed);

                        // Alarm Lo
                        Boolean alarmLoState;
                        Boolean alarmHiState;
                        // The limits are converted the same way as the value, so both are compared
                        // in one unit; for example, a 0 °C limit becomes 32 °F. Both comparisons
                        // include the limit itself. An invalid value with alarms enabled raises
                        // both alarms.
                        if (configuration.ChanAlarm)
                        {
                            if (isValid)
                            {
                                Single alarmL = (Single)configuration.ChanAlarmL;
                                Single alarmH = (Single)configuration.ChanAlarmH;
                                if (recordTempUnit && isTemperatureChannel)
                                {
                                    alarmL = UnitConverter.ConvertValue(alarmL, TemperatureUnitEnum.Celsius, TemperatureUnitEnum.Fahrenheit, isDifferenceChannel);
                                    alarmH = UnitConverter.ConvertValue(alarmH, TemperatureUnitEnum.Celsius, TemperatureUnitEnum.Fahrenheit, isDifferenceChannel);
                                }

                                alarmLoState = (value <= alarmL);
                                alarmHiState = (value >= alarmH);
                            }
                            else
                            {
                                alarmLoState = true;
                                alarmHiState = true;
                            }
                        }
                        else
                        {
                            alarmLoState = false;
                            alarmHiState = false;
                        }
                        analogSample.AlarmLoState = alarmLoState;
                        analogSample.AlarmHiState = alarmHiState;

                        // Only indexes with an existing channel reach this point, so missing
                        // channels add no samples.
                        RecordData.Samples.Add(analogSample);
                    }
                }
            }
        }

        /// <summary>
        /// Every library interrupt period becomes an InterruptSample on the event channel whose id
        /// is passed in, with its begin and end times converted from OLE dates.
        /// </summary>
        private void AddSpecialAnalogInterruptSample(CommeterDLibrary lib,
                                                     Int32 channelID)
        {
            foreach (LibDAnalogInterrupt analogInterrupt in lib.AnalogInterrupts)
            {
                InterruptSample interruptSample = new InterruptSample
                {
                    ChannelId = channelID,
                    Interrupt = true,
                    Fluctuation = false,
                    DateTimeBefore = DateTime.FromOADate(analogInterrupt.BeginTime),
                    DateTimeAfter = DateTime.FromOADate(analogInterrupt.EndTime),
                    Cause = InterruptCause.FromInt(analogInterrupt.Cause)
                };

                RecordData.Samples.Add(interruptSample);
            }
        }

        /// <summary>
        /// Interrupt samples are skipped because they carry before and after times. If no other
        /// sample exists, the bounds keep the values they already had.
        /// </summary>
        private void SetMaxAndMinTimeValue()
        {
            foreach (Sample sample in RecordData.Samples)
            {
                if (!(sample is InterruptSample))
                {
                    if (sample.DateTime < RecordData.MinDateTime)
                        RecordData.MinDateTime = sample.DateTime;
                    if (sample.DateTime > RecordData.MaxDateTime)
                        RecordData.MaxDateTime = sample.DateTime;
                }
            }
        }

        /// <summary>
        /// The using block disposes the library on every return, including the early false.
        /// </summary>
        private Boolean InternalDecode()
        {
            using (CommeterDLibrary lib = new CommeterDLibrary())
            {
                // Sharing the error list means errors the library reports make the final result
                // false.
                lib.ErrorReports = ErrorReports;

                // The record info is parsed before OpenRecord, so it is set even when opening
                // fails.
                RecordData.RecordInfo = MSXCodec.ParseRecordInformation(rawRecordInformation);

                if (!lib.OpenRecord(rawData, rawConfig))
                    return false;

                LibDConfiguration configuration = lib.Configuration;
                List<LibDChannelConfiguration> channelsconfiguration = lib.ChannelsConfiguration;

                // A record holds a single device, so every channel gets device id 1.
                Int32 deviceID = 1;
                DecodeDevices(configuration, deviceID);

                Int32 channelID = 0;
                Int32 channelsCount = channelsconfiguration.Count;
                // The map is sized to the configured channel count, not to CHANNELS_MAX_COUNT.
                Channel[] mapChannels = new Channel[channelsCount];
                DecodeChannels(deviceID, channelsconfiguration, ref channelID, channelsCount, ref mapChannels);

                // ++channelID gives the interrupt channel the id after the last analog channel;
                // with three analog channels it gets 4. channelID keeps that value for the
                // interrupt samples.
                EventChannel interruptChannel = new EventChannel
                {
                    Id = ++channelID, 
                    DeviceId = deviceID,
                    DeviceType = DevType.MultiLogger,
                    PhysicalNumber = (Int32)ChannelNumberGroup.Interrupt,
                    InputNumber = -1,
                    Description = "Interrupt channel"
                };
                RecordData.Channels.Add(interruptChannel);

                DecodeAnalogSamples(lib, channelsCount, mapChannels, channelsconfiguration);

                // Interrupt samples are added after all analog samples.
                AddSpecialAnalogInterruptSample(lib, channelID);

                SetMaxAndMinTimeValue();

                // Opening can succeed and decoding still return false if any error was reported
                // along the way.
                return (ErrorReports.Count == 0);
            }
        }

        #endregion private methods

        #region properties

        /// <see cref="Melvitia.RecordCodecs.Codec.GetMaxChannelCount"/>
        protected override Int32 GetMaxChannelCount { get { return CHANNELS_MAX_COUNT; } }

        /// <see cref="Melvitia.RecordCodecs.Codec.RawConfigSize"/>
        protected override Int32 RawConfigSize { get { return SIZE_RAW_CONFIG; } }

        #endregion properties
    }
}
