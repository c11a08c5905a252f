/*
 * Tests the RS logger codec from start to end. The helpers write a 512-byte configuration, a
 * record byte stream and a 32-byte device-info block at fixed offsets through TestBytes. Each test
 * feeds these to CodecRSLogger, calls Decode and checks the resulting RecordData: devices,
 * channels, samples, interrupts, alarm flags, temperature units, computed quantities and error
 * reports. The default arguments of Config and Record produce the numbers the assertions expect,
 * so changing a default means changing the expected values too.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Melvitia.Configuration.Types;
using Melvitia.Errors;
using Melvitia.RecordCodecs.RSLogger;
using Melvitia.Types;
using Melvitia.Utils.ConvertUtils;
using Xunit;

namespace Melvitia.RecordCodecs.Tests
{
    public class RSLoggerTests
    {
        /// <summary>
        /// Every record timestamp is an offset from T0. TestBytes.Time stores whole seconds since
        /// 1970 as a uint, so T0 and its offsets must stay within that range.
        /// </summary>
        private static readonly DateTime T0 = new DateTime(2026, 6, 1, 9, 0, 0);

        /// <summary>
        /// Channel 1 temperature with alarms 18-24, 2 humidity (or with <paramref name="wind"/> wind speed), 3 binary,
        /// 5 the difference with alarms -1 to 1, 6 the computed quantity.
        /// </summary>
        internal static byte[] Config(bool wind = false)
        {
            // The length matters: a 256-byte configuration is expected to fail with
            // ConfigInvalidLength.
            byte[] c = new byte[512];
            // Serial number 12345 at offset 2 and the short string "Lab" at offset 7 come back as
            // the device's SerialNumber and Description.
            TestBytes.U16(c, 0, 3);
            TestBytes.U32(c, 2, 12345);
            TestBytes.Short(c, 7, "Lab");
            Channel(c, 1, 3, 1, 18f, 24f, "°C", "Air");
            Channel(c, 2, 1, wind ? 4 : 2, 0f, 0f, wind ? "km/h" : "%", wind ? "Wind" : "Humidity");
            // Channel 3 is set up as the binary door channel. Its block starts at 32 + 2 * 80 =
            // 192.
            Channel(c, 3, 1, 7, 0f, 0f, "", "Door");
            // The two state texts sit at block offsets 56 and 68, after the description field at
            // 24. They decode as StateHTitle "OPEN" and StateLTitle "SHUT".
            TestBytes.Short(c, 32 + 2 * 80 + 56, "OPEN");
            TestBytes.Short(c, 32 + 2 * 80 + 68, "SHUT");
            // Channel 4 is skipped, so its block stays all zero and no channel with physical
            // number 4 is decoded.
            Channel(c, 5, 3, 1, -1f, 1f, "°C", "Difference");
            // Channel 6 has type 0 and no texts. With no settings it decodes as a "Dew point"
            // channel in °C.
            Channel(c, 6, 1, 0, 0f, 0f, "", "");
            return c;
        }

        /// <summary>
        /// Each channel block is 80 bytes starting at offset 32, so channel 5 starts at 32 + 4 * 80
        /// = 352. Layout: flags, type, a byte set to 1, low and high alarm floats at +4 and +8, the
        /// unit as a short string at +12 and the description at +24.
        /// </summary>
        private static void Channel(byte[] c, int number, byte flags, int type, float low, float high, string unit, string text)
        {
            int o = 32 + (number - 1) * 80;
            c[o] = flags;
            c[o + 1] = (byte)type;
            c[o + 2] = 1;
            TestBytes.F32(c, o + 4, low);
            TestBytes.F32(c, o + 8, high);
            TestBytes.Short(c, o + 12, unit);
            TestBytes.Short(c, o + 24, text);
        }

        /// <summary>
        /// Writes one 14-byte data row: tag 0x01, a state byte, the time, and floats for channels 1
        /// and 2. A NaN for channel 2 writes error value 2 instead, which decodes as SensorFailed.
        /// Returns the offset where the next entry begins.
        /// </summary>
        private static int Row(byte[] d, int o, byte state, DateTime time, float ch1, float ch2)
        {
            d[o] = 0x01;
            d[o + 1] = state;
            TestBytes.Time(d, o + 2, time);
            TestBytes.F32(d, o + 6, ch1);
            if (float.IsNaN(ch2))
                TestBytes.Error(d, o + 10, 2);
            else
                TestBytes.F32(d, o + 10, ch2);
            return o + 14;
        }

        /// <summary>
        /// Writes a 10-byte interrupt entry: tag, cause byte, begin time and end time. Returns the
        /// offset after it.
        /// </summary>
        private static int Interrupt(byte[] d, int o, byte tag, byte cause, DateTime begin, DateTime end)
        {
            d[o] = tag;
            d[o + 1] = cause;
            TestBytes.Time(d, o + 2, begin);
            TestBytes.Time(d, o + 6, end);
            return o + 10;
        }

        internal static byte[] Record(float ch1First = 20f, float ch2First = 50f)
        {
            // Entries are laid out as follows: rows at 0 and 14, a 0x02 entry at 28 whose time is
            // at 30 and whose byte 34 is 0b100, interrupts at 35 and 59, a row at 45, and the 0xFF
            // end tag at 69. The bytes after the end tag stay zero.
            byte[] d = new byte[80];
            int o = Row(d, 0, 0, T0, ch1First, ch2First);
            // State 2 and a NaN second value. This row checks the high alarm and a failed humidity
            // value.
            o = Row(d, o, 2, T0.AddSeconds(60), 25f, float.NaN);
            // Byte 29 is left zero. This entry yields the single door sample, true at T0 + 60 s.
            d[o] = 0x02;
            TestBytes.Time(d, o + 2, T0.AddSeconds(60));
            d[o + 6] = 0b100;
            o = Interrupt(d, o + 7, 0x03, 5, T0.AddSeconds(120), T0.AddSeconds(300));
            o = Row(d, o, 1, T0.AddSeconds(300), 10f, 40f);
            o = Interrupt(d, o, 0x04, 0, T0.AddSeconds(120), T0.AddSeconds(300));
            d[o] = 0xFF;
            return d;
        }

        private static byte[] DevInfo()
        {
            byte[] info = new byte[32];
            // Two DateTime.ToBinary values fill bytes 0 to 15. The first is read back as
            // DateTimeInDevice.
            BitConverter.GetBytes(T0.AddDays(1).ToBinary()).CopyTo(info, 0);
            BitConverter.GetBytes(T0.AddDays(2).ToBinary()).CopyTo(info, 8);
            // Bytes 16, 17 and 18 come back as the automatic start minute, hour and day.
            info[16] = 30;
            info[17] = 6;
            info[18] = 15;
            return info;
        }

        private static List<AnalogSample> Of(RecordData data, Channel channel)
        {
            // The Cast throws if the channel has a non-analog sample, so only pass analog
            // channels.
            return data.Samples.Where(s => s.ChannelId == channel.Id).Cast<AnalogSample>().ToList();
        }

        [Fact]
        public void DecodeThroughEitherConstructorGivesChannelsSamplesAndInterrupts()
        {
            // The record-info block holds a uint at 0 and the download time at 4. It gives the
            // same result as passing 7 directly, except for RecordInfo (checked after the loop).
            byte[] recInfo = new byte[8];
            TestBytes.U32(recInfo, 0, 7);
            TestBytes.Time(recInfo, 4, T0.AddDays(3));
            CodecRSLogger[] codecs =
            {
                new CodecRSLogger(Record(), Config(), 7, DevInfo(), true),
                new CodecRSLogger(Record(), Config(), recInfo, DevInfo(), true),
            };

            foreach (CodecRSLogger codec in codecs)
            {
                // Passing the error reports as the message shows why Decode failed.
                Assert.True(codec.Decode(), codec.ErrorReportsToString());
                RecordData data = codec.RecordData;

                Device device = Assert.Single(data.Devices);
                Assert.Equal((DevType.Logger, 12345, "RS logger TH", "Lab"), (device.Type, device.SerialNumber, device.ModelName, device.Description));
                // Channel 4 is absent because its block is zero. Channel 11 is added by the
                // decoder and carries the interrupts.
                Assert.Equal(new[] { 1, 2, 3, 5, 6, 11 }, data.Channels.Select(c => c.PhysicalNumber));
                AnalogChannel air = Assert.IsType<AnalogChannel>(data.Channels[0]);
                Assert.Equal(("Air", "°C", false), (air.Description, air.QuantityUnit, air.IsComputed));
                BinaryChannel door = Assert.IsType<BinaryChannel>(data.Channels[2]);
                Assert.Equal(("OPEN", "SHUT"), (door.StateHTitle, door.StateLTitle));
                // The difference channel (physical 5) is flagged as computed.
                Assert.True(((AnalogChannel)data.Channels[3]).IsComputed);
                Assert.Equal(("Dew point", "°C"), (data.Channels[4].Description, ((AnalogChannel)data.Channels[4]).QuantityUnit));

                List<AnalogSample> t = Of(data, air);
                // Tracing against the 18–24 limits: 25 is above 24, so only the high alarm is set
                // on the second sample; 10 is below 18, so only the low alarm is set on the third,
                // which follows the interrupt.
                Assert.Equal(new[] { 20f, 25f, 10f }, t.Select(s => s.Value.Value));
                Assert.Equal(new[] { false, false, true }, t.Select(s => s.Interrupt));
                Assert.Equal(new[] { false, true, false }, t.Select(s => s.Fluctuation));
                Assert.Equal(new[] { false, false, true }, t.Select(s => s.AlarmLoState));
                Assert.Equal(new[] { false, true, false }, t.Select(s => s.AlarmHiState));

                List<AnalogSample> rh = Of(data, data.Channels[1]);
                Assert.Equal(FloatStateEnum.SensorFailed, rh[1].Value.State);
                // A failed value carries no alarm flag.
                Assert.False(rh[1].AlarmLoState);
                List<AnalogSample> diff = Of(data, data.Channels[3]);
                // Rows hold only channel 1 and 2 floats, so these values come from the decoder.
                // The middle value 1 equals the high limit, and both alarm flags are expected to
                // be set on it.
                Assert.Equal(new[] { -30f, 1f, -30f }, diff.Select(s => s.Value.Value));
                Assert.True(diff[1].AlarmLoState && diff[1].AlarmHiState);
                List<AnalogSample> dew = Of(data, data.Channels[4]);
                // 20 °C at 50 % gives a dew point of about 9.26 °C. The second dew point fails
                // because its humidity failed.
                Assert.Equal(9.26, dew[0].Value.Value, 2);
                Assert.Equal(FloatStateEnum.SensorFailed, dew[1].Value.State);

                BinarySample b = Assert.IsType<BinarySample>(Assert.Single(data.Samples, s => s.ChannelId == door.Id));
                Assert.Equal((true, T0.AddSeconds(60)), (b.State, b.DateTime));

                List<InterruptSample> interrupts = data.Samples.OfType<InterruptSample>().ToList();
                // The two interrupt entries (tags 0x03 and 0x04) each give one sample on channel
                // 11, in stream order.
                Assert.All(interrupts, s => Assert.Equal(data.Channels[5].Id, s.ChannelId));
                Assert.Equal(new[] { InterruptCause.LowBattery, InterruptCause.Binary }, interrupts.Select(s => s.Cause));
                Assert.Equal((T0.AddSeconds(120), T0.AddSeconds(300)), (interrupts[0].DateTimeBefore, interrupts[0].DateTimeAfter));
                // The date range spans the samples: from the first row at T0 to the last at T0 +
                // 300 s.
                Assert.Equal((T0, T0.AddSeconds(300)), (data.MinDateTime, data.MaxDateTime));

                DeviceInfoRSLogger info = Assert.IsType<DeviceInfoRSLogger>(data.DeviceInfo);
                Assert.Equal(T0.AddDays(1), info.DateTimeInDevice);
                Assert.Equal(((byte)15, (byte)6, (byte)30), (info.AutomaticStartDay, info.AutomaticStartHour, info.AutomaticStartMinute));
            }
            // With the integer constructor, no record info is read, so RecordInfo is invalid.
            Assert.False(codecs[0].RecordData.RecordInfo.IsValid);
            Assert.Equal(T0.AddDays(3), codecs[1].RecordData.RecordInfo.DownloadTime);
        }

        [Fact]
        public void FahrenheitAndSeveralComputedQuantities()
        {
            CodecRSLogger codec = new CodecRSLogger(Record(), Config(), 7, DevInfo(), true);
            // The settings must be assigned before Decode to take effect.
            codec.TempUnitAndCompQuantitySettings = new TempUnitAndCompQuantitySettings
            {
                TemperatureUnit = TemperatureUnitEnum.Fahrenheit,
                ComputedQuantities = new List<ComputedQuantitiesEnum>
                {
                    ComputedQuantitiesEnum.AbsHumidityComputedQuantityType, ComputedQuantitiesEnum.DewPointComputedQuantityType,
                    ComputedQuantitiesEnum.AbsHumidityComputedQuantityType, ComputedQuantitiesEnum.SpecEnthalpyComputedQuantityType
                }
            };

            Assert.True(codec.Decode(), codec.ErrorReportsToString());
            RecordData data = codec.RecordData;

            // 20, 25 and 10 °C convert by F = C × 9 / 5 + 32 to 68, 77 and 50 °F. The alarm flags
            // stay the same as in Celsius.
            Assert.Equal(new[] { 68f, 77f, 50f }, Of(data, data.Channels[0]).Select(s => s.Value.Value));
            Assert.Equal("°F", ((AnalogChannel)data.Channels[0]).QuantityUnit);
            Assert.Equal(new[] { false, true, false }, Of(data, data.Channels[0]).Select(s => s.AlarmHiState));
            // The difference of -30 is only scaled: -30 × 9 / 5 = -54, with no +32 offset.
            Assert.Equal(-54f, Of(data, data.Channels[3])[0].Value.Value, 3);
            // Four quantities are requested with AbsHumidity listed twice, yet physical channel 6
            // holds just these two channels, in this order.
            Assert.Equal(new[] { "Dew point", "Absolute humidity" }, data.Channels.Where(c => c.PhysicalNumber == 6).Select(c => c.Description));
            // The dew point of 9.26 °C becomes 9.26 × 1.8 + 32 ≈ 48.66 °F.
            Assert.Equal(48.66, Of(data, data.Channels[4])[0].Value.Value, 2);
            Assert.Equal(8.62, Of(data, data.Channels[5])[0].Value.Value, 2);
        }

        [Fact]
        public void HeatIndexAndWindChillUseTheirChannels()
        {
            // The first row becomes 30 °C at 70 % to reach the heat-index range.
            CodecRSLogger codec = new CodecRSLogger(Record(ch1First: 30f, ch2First: 70f), Config(), 7, DevInfo(), true);
            codec.TempUnitAndCompQuantitySettings = new TempUnitAndCompQuantitySettings
            {
                ComputedQuantities = new List<ComputedQuantitiesEnum> { ComputedQuantitiesEnum.HeatIndexComputedQuantityType, ComputedQuantitiesEnum.WindChillComputedQuantityType }
            };
            Assert.True(codec.Decode(), codec.ErrorReportsToString());
            List<Channel> computed = codec.RecordData.Channels.Where(c => c.PhysicalNumber == 6).ToList();
            // 86 °F and 70 % give a heat index of 95 °F
            Assert.Equal(35.0, Of(codec.RecordData, computed[0])[0].Value.Value, 0);
            // Channel 2 holds humidity, not wind, so every wind-chill value fails.
            Assert.All(Of(codec.RecordData, computed[1]), s => Assert.Equal(FloatStateEnum.SensorFailed, s.Value.State));

            // With wind: true, channel 2 becomes wind speed in km/h and only wind chill is
            // requested.
            codec = new CodecRSLogger(Record(), Config(wind: true), 7, DevInfo(), true);
            codec.TempUnitAndCompQuantitySettings = new TempUnitAndCompQuantitySettings
            {
                ComputedQuantities = new List<ComputedQuantitiesEnum> { ComputedQuantitiesEnum.WindChillComputedQuantityType }
            };
            Assert.True(codec.Decode(), codec.ErrorReportsToString());
            Assert.Equal(new[] { "Wind chill" }, codec.RecordData.Channels.Where(c => c.PhysicalNumber == 6).Select(c => c.Description));
            // 10 °C in a 40 km/h wind feels like 6 °C
            Assert.Equal(5.97, Of(codec.RecordData, codec.RecordData.Channels[4])[2].Value.Value, 2);

            // channels 1 and 2 temperature, 4 humidity: a failed channel 1 leaves the dew point without a value
            byte[] config = Config();
            // Channel 2 is retyped as a second temperature and channel 4 is added as humidity, so
            // rows now carry three floats.
            Channel(config, 2, 1, 1, 0f, 0f, "°C", "Air 2");
            Channel(config, 4, 1, 2, 0f, 0f, "%", "Humidity");
            // 18 bytes hold tag, state, time and three floats (at 6, 10 and 14). No end tag
            // follows; the data simply ends after the row.
            byte[] row = new byte[18];
            Row(row, 0, 0, T0, 0f, 19f);
            // Overwrites channel 1's value with error 2, leaving channel 2 at 19 °C.
            TestBytes.Error(row, 6, 2);
            TestBytes.F32(row, 14, 50f);
            codec = new CodecRSLogger(row, config, 7, DevInfo(), true);
            Assert.True(codec.Decode(), codec.ErrorReportsToString());
            Channel dewPoint = codec.RecordData.Channels.Single(c => c.PhysicalNumber == 6);
            // The dew point uses channel 1, not channel 2, so it fails even though channel 2 is
            // good.
            Assert.Equal(FloatStateEnum.SensorFailed, Of(codec.RecordData, dewPoint).Single().Value.State);
        }

        [Fact]
        public void MissingDeviceInformationAndUnreadableRecordsAreReported()
        {
            // With the last argument true, missing device info is reported. The Decode result is
            // not checked here.
            CodecRSLogger codec = new CodecRSLogger(Record(), Config(), 7, null, true);
            codec.Decode();
            Assert.Equal(ErrorCodes.REPORT_ERROR_UNABLE_TO_GET_DEVICE_INFO, codec.ErrorReports.Single().ErrorCode);

            // 16 bytes are too short for the 32-byte layout, so the device info is reported as
            // invalid.
            codec = new CodecRSLogger(Record(), Config(), 7, new byte[16], true);
            codec.Decode();
            Assert.Equal(ErrorCodes.REPORT_ERROR_INVALID_DEVICE_INFO, codec.ErrorReports.Single().ErrorCode);

            // With the last argument false, device info is neither read nor required.
            codec = new CodecRSLogger(Record(), Config(), 7, null, false);
            Assert.True(codec.Decode());
            Assert.Empty(codec.ErrorReports);
            Assert.Null(codec.RecordData.DeviceInfo);

            byte[] unknown = Record();
            // Offset 14 is the second row's tag. Replacing it with 0x09 makes the stream
            // unreadable.
            unknown[14] = 0x09;
            // 20 bytes cut the second row short after its time field.
            byte[] truncated = Record().Take(20).ToArray();
            (byte[] data, byte[] config, ErrorCodes code)[] cases =
            {
                (Record(), new byte[256], ErrorCodes.ConfigInvalidLength),
                (unknown, Config(), ErrorCodes.CODEC_UNEXPECTED_DATA),
                (truncated, Config(), ErrorCodes.CODEC_TAIL_2_SHORT),
            };
            foreach (var c in cases)
            {
                codec = new CodecRSLogger(c.data, c.config, 7, DevInfo(), true);
                Assert.False(codec.Decode());
                Assert.Equal(c.code, codec.ErrorReports.Single().ErrorCode);
                // Each failure yields exactly one report and no channels.
                Assert.Empty(codec.RecordData.Channels);
            }
        }
    }
}
