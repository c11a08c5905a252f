using System;
using System.Collections.Generic;
using System.Linq;
using Melvitia.Configuration.Types;
using Melvitia.Errors;
using Melvitia.Quantities;
using Melvitia.Types;
using Melvitia.Utils.ConvertUtils;

namespace Melvitia.DelphiToDotNetUtils.RSLogger
{
    /// <summary>
    /// Opens an RS logger record: its configuration, channels, samples and interrupts.
    /// </summary>
    /// <remarks>
    /// Configuration, 512 bytes (numbers little endian; strings are a length byte, then one-byte characters):
    /// 0-1 device type; 2-5 serial number; 7 description (24 characters). Channels 1-6 at 32 + 80 x (n - 1):
    /// +0 flags (bit 0 exists, bit 1 alarm watched); +1 type, whose low nibble is 1 temperature (°C), 2 relative
    /// humidity (%), 4 wind speed (km/h), 7 binary, others another quantity; +2 decimal places; +4 low and +8 high
    /// alarm limit (singles); +12 unit (11 characters); +24 description (31); +56 high-state and +68 low-state
    /// title (11 each). Channel 5 is the difference of channels 1 and 2; channel 6 the quantity
    /// <see cref="RecordCompQuan"/> computed from the first temperature and humidity channels.
    /// <para>
    /// Record data, entries one after the other, each starting with a tag byte; times are device times
    /// (<see cref="DateTimeConverts.BytesToDateTime"/>):
    /// 0x01 analog row: +1 state (0 plain, 1 after an interrupt, 2 fluctuation), +2 time, +6 a 4-byte value
    /// (<see cref="FloatAndStateCommon"/>) for each existing analog channel of 1-4 in channel order;
    /// 0x02 binary row: +1 state, +2 time, +6 states (bit n - 1 channel n);
    /// 0x03 analog interrupt: +1 cause, +2 begin, +6 end; 0x04 binary interrupt: +2 begin, +6 end;
    /// 0xFF or the end of the data ends the record (see LibBytes.ReadRecord for the reports).
    /// </para>
    /// </remarks>
    public class RSLoggerLibrary : IDisposable
    {
        #region Constants

        /// <summary>
        /// The value of a channel that has no valid value.
        /// </summary>
        public const double INVALID_VALUE = LibBytes.INVALID_VALUE;

        /// <summary>
        /// Pressure the computed quantities use, Pa.
        /// </summary>
        public const double STANDARD_PRESSURE = 101325;

        /// <summary>
        /// The configuration must be exactly this long; any other length is reported as
        /// ConfigInvalidLength.
        /// </summary>
        public const int SIZE_CONFIG = 512;
        public const int CHANNELS_COUNT = 6;

        /// <summary>
        /// These codes are compared with the low nibble of ChanType (ChanType &amp; 15).
        /// </summary>
        private const int TYPE_TEMPERATURE = 1;
        private const int TYPE_HUMIDITY = 2;
        private const int TYPE_WIND_SPEED = 4;
        private const int TYPE_BINARY = 7;

        /// <summary>
        /// These are 1-based channel numbers; their list index is the number minus 1.
        /// </summary>
        private const int CHANNEL_DIFFERENCE = 5;
        private const int CHANNEL_COMPUTED = 6;

        /// <summary>
        /// Channel n starts at 32 + 80 x (n - 1), so channel 6 covers 432-511 and ends at
        /// SIZE_CONFIG.
        /// </summary>
        private const int POS_CHANNELS = 32;
        private const int SIZE_CHANNEL = 80;

        private const byte TAG_ANALOG = 0x01;
        private const byte TAG_BINARY = 0x02;
        private const byte TAG_ANALOG_INTERRUPT = 0x03;
        private const byte TAG_BINARY_INTERRUPT = 0x04;

        /// <summary>
        /// Name, unit and whether it is a temperature, of each computed quantity (RecordCompQuan 0-4).
        /// </summary>
        private static readonly (string Name, string Unit, bool Temperature)[] COMPUTED = new (string, string, bool)[]
        {
            ("Dew point", "°C", true), ("Mixing ratio", "g/kg", false), ("Absolute humidity", "g/m3", false),
            ("Heat index", "°C", true), ("Wind chill", "°C", true)
        };

        #endregion

        #region Private declarations

        /// <summary>
        /// Size of an analog row of the opened record's configuration.
        /// </summary>
        private int analogRowSize;

        #endregion

        #region Public properties

        /// <summary>
        /// Where the problems found are reported.
        /// </summary>
        public List<ErrorReport> ErrorReports { get; set; } = new List<ErrorReport>();

        /// <summary>
        /// True to give temperatures in degrees Fahrenheit.
        /// </summary>
        public bool RecordTempUnit { get; set; }

        /// <summary>
        /// Quantity of channel 6: 0 dew point, 1 mixing ratio, 2 absolute humidity, 3 heat index, 4 wind chill.
        /// </summary>
        public int RecordCompQuan { get; set; }

        /// <summary>
        /// Configuration is null until a configuration has been read, and again after Close.
        /// </summary>
        public LibConfiguration Configuration { get; private set; }
        public List<LibChannelConfiguration> RecordChannelsConfiguration { get; private set; } = new List<LibChannelConfiguration>();
        public List<LibAnalogSample> AnalogSamples { get; private set; } = new List<LibAnalogSample>();
        public List<LibBinarSample> BinarSamples { get; private set; } = new List<LibBinarSample>();
        public List<LibAnalogInterrupt> AnalogInterrupts { get; private set; } = new List<LibAnalogInterrupt>();
        public List<LibBinarInterrupt> BinarInterrupts { get; private set; } = new List<LibBinarInterrupt>();

        #endregion

        #region Public methods

        /// <summary>
        /// Opens the record <paramref name="data"/> made with <paramref name="config"/>; false with a report when it
        /// can't. The firmware and download time do not change this layout.
        /// </summary>
        public bool OpenRecord(byte[] data, byte[] config, int fw, DateTime downloadTime)
        {
            // Clearing first keeps a new record from mixing with the previous one, even when this
            // open fails.
            Close();
            // The lambda passes data because ReadRecord hands only the index to readEntry.
            return LibBytes.ReadRecord(data, config, SIZE_CONFIG, ErrorReports, ReadConfiguration, EntrySize, index => ReadEntry(data, index));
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

        private void Close()
        {
            Configuration = null;
            RecordChannelsConfiguration.Clear();
            AnalogSamples.Clear();
            BinarSamples.Clear();
            AnalogInterrupts.Clear();
            BinarInterrupts.Clear();
        }

        private void ReadConfiguration(byte[] config)
        {
            int len;
            Configuration = new LibConfiguration
            {
                DeviceType = BitConverter.ToUInt16(config, 0),
                SerialNumber = BitConverter.ToInt32(config, 2),
            };
            // The length byte at 7 plus 24 characters fills bytes 7-31, ending just before channel
            // 1 at 32.
            Configuration.Description = LibBytes.ShortString(config, 7, 24, out len);
            Configuration.DescriptionLen = len;
            for (int i = 0; i < CHANNELS_COUNT; i++)
            {
                int o = POS_CHANNELS + i * SIZE_CHANNEL;
                LibChannelConfiguration channel = new LibChannelConfiguration
                {
                    ChanNumber = i + 1,
                    ChanExists = (config[o] & 1) != 0,
                    ChanAlarm = (config[o] & 2) != 0,
                    ChanType = config[o + 1],
                    ChanDecimalPlaces = config[o + 2],
                    ChanAlarmL = BitConverter.ToSingle(config, o + 4),
                    ChanAlarmH = BitConverter.ToSingle(config, o + 8)
                };
                channel.ChanUnit = LibBytes.ShortString(config, o + 12, 11, out len);
                channel.ChanUnitLen = len;
                channel.ChanDescription = LibBytes.ShortString(config, o + 24, 31, out len);
                channel.ChanDescriptionLen = len;
                channel.ChanBinOnDescription = LibBytes.ShortString(config, o + 56, 11, out len);
                channel.ChanBinOnDescriptionLen = len;
                channel.ChanBinOffDescription = LibBytes.ShortString(config, o + 68, 11, out len);
                channel.ChanBinOffDescriptionLen = len;
                RecordChannelsConfiguration.Add(channel);
            }
            Configuration.DiffChannel = RecordChannelsConfiguration[CHANNEL_DIFFERENCE - 1].ChanExists;
            Configuration.DPChannel = RecordChannelsConfiguration[CHANNEL_COMPUTED - 1].ChanExists;
            // A row is the tag, the state and a 4-byte time, then 4 bytes per measured channel.
            // For example, channels 1, 2 and 4 measured give 6 + 12 = 18. This must run after all
            // channels are added.
            analogRowSize = 6 + 4 * MeasuredAnalogChannels().Count();

            LibChannelConfiguration computed = RecordChannelsConfiguration[CHANNEL_COMPUTED - 1];
            // Outside 0-4, channel 6 keeps the texts read from the configuration, and Compute
            // yields no value.
            if (RecordCompQuan >= 0 && RecordCompQuan < COMPUTED.Length)
            {
                // Only °C quantities get the temperature type, so the Fahrenheit step below and
                // ToRecordUnit convert them. This assignment must come before that step.
                computed.ChanType = COMPUTED[RecordCompQuan].Temperature ? TYPE_TEMPERATURE : 0;
                // In Latin1 "°" is one byte, matching the one-byte characters; "°C" gives length
                // 2.
                computed.ChanDescription = System.Text.Encoding.Latin1.GetBytes(COMPUTED[RecordCompQuan].Name);
                computed.ChanDescriptionLen = computed.ChanDescription.Length;
                computed.ChanUnit = System.Text.Encoding.Latin1.GetBytes(COMPUTED[RecordCompQuan].Unit);
                computed.ChanUnitLen = computed.ChanUnit.Length;
            }

            if (!RecordTempUnit)
                return;
            // Limits and units are converted once, here at open; samples are converted as they are
            // read.
            foreach (LibChannelConfiguration channel in RecordChannelsConfiguration)
            {
                if ((channel.ChanType & 15) != TYPE_TEMPERATURE)
                    continue;
                channel.ChanAlarmL = UnitConverter.ConvertValue((float)channel.ChanAlarmL, TemperatureUnitEnum.Celsius, TemperatureUnitEnum.Fahrenheit);
                channel.ChanAlarmH = UnitConverter.ConvertValue((float)channel.ChanAlarmH, TemperatureUnitEnum.Celsius, TemperatureUnitEnum.Fahrenheit);
                channel.ChanUnit = System.Text.Encoding.Latin1.GetBytes("°F");
                channel.ChanUnitLen = channel.ChanUnit.Length;
            }
        }

        /// <summary>
        /// Measured analog channels (1-4 that exist and are not binary), in channel order.
        /// </summary>
        private IEnumerable<LibChannelConfiguration> MeasuredAnalogChannels()
        {
            // Only channels 1-4 carry values in an analog row; channels 5 and 6 are derived from
            // them.
            for (int i = 0; i < CHANNEL_DIFFERENCE - 1; i++)
            {
                LibChannelConfiguration channel = RecordChannelsConfiguration[i];
                // The states of binary channels come in binary rows, so these channels take no
                // room in an analog row.
                if (channel.ChanExists && (channel.ChanType & 15) != TYPE_BINARY)
                    yield return channel;
            }
        }

        private int EntrySize(byte tag)
        {
            switch (tag)
            {
                case TAG_ANALOG:
                    return analogRowSize;
                case TAG_BINARY:
                    // A binary row is the tag, the state, a 4-byte time and one states byte. An
                    // interrupt is the tag, one byte, and a 4-byte begin and end.
                    return 7;
                case TAG_ANALOG_INTERRUPT:
                case TAG_BINARY_INTERRUPT:
                    return 10;
                default:
                    // Returning 0 makes ReadRecord report unexpected data at this tag.
                    return 0;
            }
        }

        private void ReadEntry(byte[] data, int index)
        {
            // Only tags EntrySize accepted reach here, with the whole entry inside data.
            switch (data[index])
            {
                case TAG_ANALOG:
                    AnalogSamples.Add(ReadAnalogRow(data, index));
                    break;
                case TAG_BINARY:
                    // Bit i gives channel i + 1. All six bits are read whether or not the channel
                    // exists or is binary.
                    bool[] states = new bool[CHANNELS_COUNT];
                    for (int i = 0; i < CHANNELS_COUNT; i++)
                        states[i] = (data[index + 6] & (1 << i)) != 0;
                    BinarSamples.Add(new LibBinarSample { Interrupt = data[index + 1], Time = LibBytes.Time(data, index + 2), ChannelsValue = states });
                    break;
                case TAG_ANALOG_INTERRUPT:
                    AnalogInterrupts.Add(new LibAnalogInterrupt { Cause = data[index + 1], BeginTime = LibBytes.Time(data, index + 2), EndTime = LibBytes.Time(data, index + 6) });
                    break;
                case TAG_BINARY_INTERRUPT:
                    BinarInterrupts.Add(new LibBinarInterrupt { BeginTime = LibBytes.Time(data, index + 2), EndTime = LibBytes.Time(data, index + 6) });
                    break;
            }
        }

        private LibAnalogSample ReadAnalogRow(byte[] data, int index)
        {
            // Channels that are not measured, or whose reading is bad, keep INVALID_VALUE.
            double[] values = new double[CHANNELS_COUNT];
            // This holds each good reading before any Fahrenheit conversion, so channel 5 is
            // formed from device values.
            float?[] celsius = new float?[CHANNELS_COUNT];
            for (int i = 0; i < CHANNELS_COUNT; i++)
                values[i] = INVALID_VALUE;

            // Values follow the 6-byte head in MeasuredAnalogChannels order, the same order
            // analogRowSize was counted from.
            int o = index + 6;
            FloatAndStateCommon temperature = null, humidity = null, windSpeed = null;
            foreach (LibChannelConfiguration channel in MeasuredAnalogChannels())
            {
                FloatAndStateCommon value = new FloatAndStateCommon(data, o);
                // The offset advances even for a bad value, so the following channels stay
                // aligned.
                o += 4;
                int type = channel.ChanType & 15;
                // Only the first channel of each quantity feeds channel 6, even when its reading
                // is bad; a later good one of that type is not used.
                if (type == TYPE_TEMPERATURE && temperature == null)
                    temperature = value;
                else if (type == TYPE_HUMIDITY && humidity == null)
                    humidity = value;
                else if (type == TYPE_WIND_SPEED && windSpeed == null)
                    windSpeed = value;
                if (!IsGood(value))
                    continue;
                celsius[channel.ChanNumber - 1] = value.Value;
                values[channel.ChanNumber - 1] = ToRecordUnit(channel, value.Value, false);
            }

            LibChannelConfiguration difference = RecordChannelsConfiguration[CHANNEL_DIFFERENCE - 1];
            // The difference needs good readings on both channels 1 and 2, and is converted as a
            // difference with channel 5's type.
            if (Configuration.DiffChannel && celsius[0].HasValue && celsius[1].HasValue)
                values[CHANNEL_DIFFERENCE - 1] = ToRecordUnit(difference, celsius[0].Value - celsius[1].Value, true);

            LibChannelConfiguration computed = RecordChannelsConfiguration[CHANNEL_COMPUTED - 1];
            // Compute gets the raw device values; the result is converted with the type
            // ReadConfiguration gave channel 6.
            FloatAndState result = Configuration.DPChannel && IsGood(temperature) ? Compute(temperature, humidity, windSpeed) : null;
            if (IsGood(result))
                values[CHANNEL_COMPUTED - 1] = ToRecordUnit(computed, result.Value, false);

            return new LibAnalogSample { Interrupt = data[index + 1], Time = LibBytes.Time(data, index + 2), ChannelsValue = values };
        }

        /// <summary>
        /// The quantity <see cref="RecordCompQuan"/> of a temperature in °C and a humidity or wind speed;
        /// null without the good measured values it needs.
        /// </summary>
        private FloatAndState Compute(FloatAndState temperature, FloatAndState humidity, FloatAndState windSpeed)
        {
            // Wind chill needs wind speed instead of humidity, so humidity is not checked for it.
            if (RecordCompQuan == 4)
                return IsGood(windSpeed) ? Calculations.CalcWindChill(temperature, windSpeed) : null;
            if (!IsGood(humidity))
                return null;
            switch (RecordCompQuan)
            {
                case 0: return Calculations.CalcDewPoint(temperature, humidity, STANDARD_PRESSURE);
                case 1: return Calculations.CalcMixRatio(temperature, humidity, STANDARD_PRESSURE);
                case 2: return Calculations.CalcAbsHum(temperature, humidity, STANDARD_PRESSURE);
                case 3: return Calculations.CalcHeatIndex(temperature, humidity, STANDARD_PRESSURE);
                // A null result leaves channel 6 at INVALID_VALUE.
                default: return null;
            }
        }

        /// <summary>
        /// True for a value that is there and good.
        /// </summary>
        private static bool IsGood(FloatAndState value)
        {
            // Null covers a missing channel of that quantity and a Compute with no result.
            return value != null && value.State == FloatStateEnum.FloatValue;
        }

        /// <summary>
        /// A value in the unit of the record: temperatures in °F when <see cref="RecordTempUnit"/> is set.
        /// </summary>
        private double ToRecordUnit(LibChannelConfiguration channel, float value, bool difference)
        {
            // The difference flag is passed to the converter for channel 5 values.
            if (RecordTempUnit && (channel.ChanType & 15) == TYPE_TEMPERATURE)
                return UnitConverter.ConvertValue(value, TemperatureUnitEnum.Celsius, TemperatureUnitEnum.Fahrenheit, difference);
            return value;
        }

        #endregion
    }
}
