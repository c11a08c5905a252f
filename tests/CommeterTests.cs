/*
 * Builds a Commeter configuration and record byte by byte, runs CodecCommeter over them and checks
 * the device, channels, samples and interrupt it yields, the Fahrenheit conversion, and the single
 * error code reported for each unreadable input. Config() and Record() are internal helpers; each
 * test makes a fresh codec, calls Decode and only then reads RecordData, and Of() picks the analog
 * samples of one channel by its physical number.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Melvitia.Configuration.Types;
using Melvitia.Errors;
using Melvitia.RecordCodecs.Commeter;
using Melvitia.Types;
using Melvitia.Utils.ConvertUtils;
using Xunit;

namespace Melvitia.RecordCodecs.Tests
{
    public class CommeterTests
    {
        private static readonly DateTime T0 = new DateTime(2026, 7, 1, 0, 0, 0);

        /// <summary>
        /// Channel 1 temperature with alarms 0-30, 2 difference with alarms -2 to 2, 3 pressure with alarms 0-10,
        /// 5 depth; channel 4 does not exist.
        /// </summary>
        internal static byte[] Config()
        {
            // The configuration is 256 bytes; the unreadable-record test expects a 512-byte one to
            // be rejected as ConfigInvalidLength.
            byte[] c = new byte[256];
            TestBytes.U16(c, 0, 0x11);
            TestBytes.U32(c, 2, 777);
            TestBytes.Short(c, 6, "Tank");
            // Channel 4 is never written, so its slot stays zero, and the first test expects
            // physical numbers 1, 2, 3 and 5 with no 4.
            Channel(c, 1, 3, 1, 0f, 30f, "°C", "Water");
            Channel(c, 2, 3, 3, -2f, 2f, "°C", "In-Out");
            Channel(c, 3, 3, 4, 0f, 10f, "bar", "Pressure");
            Channel(c, 5, 1, 2, 0f, 0f, "°C", "Bottom");
            return c;
        }

        private static void Channel(byte[] c, int number, byte flags, byte type, float low, float high, string unit, string text)
        {
            // Channel slots are 32 bytes from byte 64, so channel 5 starts at 64 + 4 * 32 = 192
            // and its text at 212, inside the 256-byte buffer.
            int o = 64 + (number - 1) * 32;
            c[o] = flags;
            c[o + 1] = type;
            c[o + 2] = 1;
            TestBytes.F32(c, o + 4, low);
            TestBytes.F32(c, o + 8, high);
            TestBytes.Short(c, o + 12, unit);
            TestBytes.Short(c, o + 20, text);
        }

        /// <summary>
        /// One row is a 0x01 marker, the state byte, the time, then a 4-byte float per channel;
        /// with four values it is 6 + 16 = 22 bytes. A NaN is written as stored error number 1,
        /// which the first test expects back as SensorFailed with value 1.
        /// </summary>
        private static int Row(byte[] d, int o, byte state, DateTime time, params float[] values)
        {
            d[o] = 0x01;
            d[o + 1] = state;
            TestBytes.Time(d, o + 2, time);
            o += 6;
            foreach (float v in values)
            {
                if (float.IsNaN(v))
                    TestBytes.Error(d, o, 1);
                else
                    TestBytes.F32(d, o, v);
                o += 4;
            }
            return o;
        }

        internal static byte[] Record()
        {
            // Three rows of 22 bytes, a 10-byte interrupt entry and the 0xFF end byte use 77 of
            // the 80 bytes.
            byte[] d = new byte[80];
            int o = Row(d, 0, 0, T0, 20f, 1.5f, 2f, 12f);
            o = Row(d, o, 2, T0.AddMinutes(10), 35f, -3f, float.NaN, 13f);
            // An interrupt entry: 0x03, one byte the test expects back as ConfigChange, then the
            // times before and after the break, 15 and 30 minutes.
            d[o] = 0x03;
            d[o + 1] = 1;
            TestBytes.Time(d, o + 2, T0.AddMinutes(15));
            TestBytes.Time(d, o + 6, T0.AddMinutes(30));
            // The row after the interrupt entry is the one expected with Interrupt set.
            o = Row(d, o + 10, 1, T0.AddMinutes(30), 10f, 0f, 2.5f, 14f);
            d[o] = 0xFF;
            return d;
        }

        private static List<AnalogSample> Of(RecordData data, int physicalNumber)
        {
            // Single throws when the physical number is absent or repeated, so a missing channel
            // fails the test here.
            Channel channel = data.Channels.Single(c => c.PhysicalNumber == physicalNumber);
            return data.Samples.Where(s => s.ChannelId == channel.Id).Cast<AnalogSample>().ToList();
        }

        [Fact]
        public void DecodeGivesDeviceChannelsSamplesAndInterrupts()
        {
            CodecCommeter codec = new CodecCommeter(Record(), Config(), null);

            Assert.True(codec.Decode(), codec.ErrorReportsToString());
            RecordData data = codec.RecordData;

            Device device = Assert.Single(data.Devices);
            // KindUnique is expected as 0x11 plus 7 in the high byte, 0x0711, although the
            // configuration stores only 0x11.
            Assert.Equal((DevType.MultiLogger, 777, "Commeter T", "Tank", 0x11 + 7 * 256), (device.Type, device.SerialNumber, device.ModelName, device.Description, device.KindUnique));
            // Physical number 11 is an extra channel not in the configuration; the interrupt
            // sample is expected on it, Channels[4].
            Assert.Equal(new[] { 1, 2, 3, 5, 11 }, data.Channels.Select(c => c.PhysicalNumber));
            Assert.Equal(new[] { "°C", "°C", "bar", "°C" }, data.Channels.OfType<AnalogChannel>().Select(c => c.QuantityUnit));
            // Channels written with types 3 and 2, channels 2 and 5, are the ones expected as
            // computed.
            Assert.Equal(new[] { false, true, false, true }, data.Channels.OfType<AnalogChannel>().Select(c => c.IsComputed));
            Assert.Equal("Water", data.Channels[0].Description);

            List<AnalogSample> water = Of(data, 1);
            Assert.Equal(new[] { 20f, 35f, 10f }, water.Select(s => s.Value.Value));
            Assert.Equal(new[] { false, false, true }, water.Select(s => s.Interrupt));
            // Only the second row has state byte 2 and only its samples are expected with
            // Fluctuation; its 35 °C is above the 30 °C high alarm.
            Assert.Equal(new[] { false, true, false }, water.Select(s => s.Fluctuation));
            Assert.Equal(new[] { false, true, false }, water.Select(s => s.AlarmHiState));
            // -3 on channel 2 is below its -2 low alarm.
            Assert.True(Of(data, 2)[1].AlarmLoState);
            AnalogSample failed = Of(data, 3)[1];
            // A failed sensor keeps its error number 1 as the value and is expected to raise both
            // the low and the high alarm.
            Assert.Equal((FloatStateEnum.SensorFailed, 1f, true, true), (failed.Value.State, failed.Value.Value, failed.AlarmLoState, failed.AlarmHiState));
            // Channel 5 is written with flags 1 and no limits, and its values pass through
            // unchanged.
            Assert.Equal(new[] { 12f, 13f, 14f }, Of(data, 5).Select(s => s.Value.Value));

            InterruptSample interrupt = Assert.Single(data.Samples.OfType<InterruptSample>());
            Assert.Equal((InterruptCause.ConfigChange, T0.AddMinutes(15), T0.AddMinutes(30)), (interrupt.Cause, interrupt.DateTimeBefore, interrupt.DateTimeAfter));
            Assert.Equal(data.Channels[4].Id, interrupt.ChannelId);
            Assert.Equal((T0, T0.AddMinutes(30)), (data.MinDateTime, data.MaxDateTime));
        }

        [Fact]
        public void FahrenheitConvertsTemperatureDepthAndDifferenceChannels()
        {
            CodecCommeter codec = new CodecCommeter(Record(), Config(), null);
            // The setting must be in place before Decode.
            codec.TempUnitAndCompQuantitySettings = new TempUnitAndCompQuantitySettings { TemperatureUnit = TemperatureUnitEnum.Fahrenheit };

            Assert.True(codec.Decode(), codec.ErrorReportsToString());
            RecordData data = codec.RecordData;

            Assert.Equal(new[] { "°F", "°F", "bar", "°F" }, data.Channels.OfType<AnalogChannel>().Select(c => c.QuantityUnit));
            // Temperatures convert as C * 1.8 + 32: 20 gives 68, 35 gives 95, 10 gives 50; the
            // high alarm is still expected on the 95 row.
            Assert.Equal(new[] { 68f, 95f, 50f }, Of(data, 1).Select(s => s.Value.Value));
            Assert.Equal(new[] { false, true, false }, Of(data, 1).Select(s => s.AlarmHiState));
            // The difference channel scales without the 32 offset: 1.5 * 1.8 = 2.7, and -3 becomes
            // -5.4, still expected as the low alarm row.
            Assert.Equal(2.7f, Of(data, 2)[0].Value.Value, 4);
            Assert.Equal(new[] { false, true, false }, Of(data, 2).Select(s => s.AlarmLoState));
            // Pressure keeps its bar values, and the failed sample keeps its error number 1.
            Assert.Equal(new[] { 2f, 1f, 2.5f }, Of(data, 3).Select(s => s.Value.Value));
            // The depth channel converts like a temperature: 12 * 1.8 + 32 = 53.6.
            Assert.Equal(53.6f, Of(data, 5)[0].Value.Value, 4);
        }

        [Fact]
        public void UnreadableRecordIsReported()
        {
            // 0x07 replaces the first row marker with an entry type the decoder does not accept.
            byte[] unknown = Record();
            unknown[0] = 0x07;
            (byte[] data, byte[] config, ErrorCodes code)[] cases =
            {
                (Record(), new byte[512], ErrorCodes.ConfigInvalidLength),
                (unknown, Config(), ErrorCodes.CODEC_UNEXPECTED_DATA),
                (Record().Take(30).ToArray(), Config(), ErrorCodes.CODEC_TAIL_2_SHORT),
            };
            // The cases are a 512-byte configuration, an unknown first marker, and a record cut to
            // 30 bytes, which ends 8 bytes into the second 22-byte row; each must fail with
            // exactly one report and leave no device.
            foreach (var c in cases)
            {
                CodecCommeter codec = new CodecCommeter(c.data, c.config, null);
                Assert.False(codec.Decode());
                Assert.Equal(c.code, codec.ErrorReports.Single().ErrorCode);
                Assert.Empty(codec.RecordData.Devices);
            }
        }
    }
}
