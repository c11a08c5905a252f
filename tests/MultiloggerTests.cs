/*
 * Builds a 65536-byte multilogger configuration and records made of 4096-byte pages, runs
 * CodecMultilogger on them and checks the device, the channels, analog, binary and alarm samples,
 * status bits, extended page heads, device information, and the error codes for damaged input. The
 * helpers write page heads, 12-byte records, value rows and end words at a running offset and
 * return the next one, so each test chains them in order. The last test feeds the configuration
 * builder and the codec's static Create methods directly; elsewhere Decode always runs before
 * RecordData or ErrorReports is read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Melvitia.Common.DataManage;
using Melvitia.Configuration.Builder.Multilogger;
using Melvitia.Configuration.Types.Multilogger;
using Melvitia.Errors;
using Melvitia.RecordCodecs.Multilogger;
using Melvitia.Types;
using Melvitia.Utils.ConvertUtils;
using Xunit;

namespace Melvitia.RecordCodecs.Tests
{
    public class MultiloggerTests
    {
        private static readonly DateTime T0 = new DateTime(2026, 3, 1, 8, 0, 0);
        private const int PAGE = 4096;

        /// <summary>
        /// Channel 1 analog on input 1 with alarm 1, channel 2 analog on input 4, channel 3 binary on input 2 with
        /// alarm 1, channel 4 not recorded; interval code 6 (60 s).
        /// </summary>
        internal static byte[] Config()
        {
            // Kind at byte 0, unique kind at 1, serial at 4, model at 8; the serial 0x00123456 is
            // expected back as 123456, read digit by digit as BCD. The block from 256 holds the
            // interval code, the description and, at 328 and 344, the low and high state names the
            // binary channel expects.
            byte[] c = new byte[65536];
            c[0] = 3;
            TestBytes.U16(c, 1, 0x0107);
            TestBytes.U32(c, 4, 0x00123456);
            TestBytes.Str(c, 8, "ML-16");
            c[256] = 6;
            TestBytes.Str(c, 264, "Cold room");
            TestBytes.Str(c, 328, "Closed");
            TestBytes.Str(c, 344, "Open");
            Channel(c, 0, 1 | 2, 1, 1, "°C", "Temperature");
            Channel(c, 1, 1, 4, 0, "%", "Humidity");
            Channel(c, 2, 1 | 2, 2, 0, "", "Door");
            Channel(c, 3, 0, 5, 0, "V", "Unused");
            Input(c, 0, 1, false, "Probe T");
            Input(c, 1, 2, true, "Contact A");
            Input(c, 2, 4, false, "Probe RH");
            return c;
        }

        private static void Channel(byte[] c, int i, byte flags, byte input, byte decimals, string unit, string text)
        {
            // Channel slots are 64 bytes from 512: flags, input number and decimals, unit at 16
            // and text at 32. Flags 0 leave the channel out, as the fourth channel shows, and the
            // channels with 2 set are the ones the comment above gives alarm 1.
            int o = 512 + i * 64;
            c[o] = flags;
            c[o + 1] = input;
            c[o + 2] = decimals;
            TestBytes.Str(c, o + 16, unit);
            TestBytes.Str(c, o + 32, text);
        }

        private static void Input(byte[] c, int i, byte number, bool binary, string text)
        {
            // Input slots are 32 bytes from 1536: input number, a binary flag, then the text.
            // Channels refer to inputs by number, not by slot, so input 4 sits in slot 2.
            int o = 1536 + i * 32;
            c[o] = number;
            c[o + 1] = (byte)(binary ? 1 : 0);
            TestBytes.Str(c, o + 2, text);
        }

        /// <summary>Writes a simple page head (24 bytes) and returns where the data starts.</summary>
        private static int SimpleHead(byte[] d, int page, int number, DateTime time, ushort status, ushort analogFlags)
        {
            // A simple head holds the page number, the 0xFFE1 mark, the page time, the status word
            // and the analog flag bits, one bit per analog channel; rows of one float per set bit
            // follow its 24 bytes.
            int o = page * PAGE;
            TestBytes.U16(d, o, number);
            TestBytes.U16(d, o + 2, 0xFFE1);
            TestBytes.Time(d, o + 4, time);
            TestBytes.U16(d, o + 12, status);
            d[o + 14] = 1;
            d[o + 15] = 6;
            TestBytes.U16(d, o + 16, analogFlags);
            d[o + 20] = 1;
            return o + 24;
        }

        /// <summary>Writes a 12-byte binary, stop or mute record.</summary>
        private static int Record(byte[] d, int o, int mark, DateTime time, ushort status, ushort alarms1 = 0, ushort oldStatus = 0)
        {
            // Only the 0xFFB1 and 0xFFB2 marks also carry the old status at byte 10. Alarm bits
            // 0x0005 set bits 0 and 2, expected as alarm 1 on the temperature and door channels
            // and never on humidity.
            TestBytes.U16(d, o, status);
            TestBytes.U16(d, o + 2, mark);
            TestBytes.Time(d, o + 4, time);
            TestBytes.U16(d, o + 8, alarms1);
            if (mark == 0xFFB1 || mark == 0xFFB2)
                TestBytes.U16(d, o + 10, oldStatus);
            return o + 12;
        }

        private static int Values(byte[] d, int o, params float[] values)
        {
            foreach (float v in values)
            {
                // NaN becomes stored error 21, read back as FloatInvalidValue, as the first
                // humidity sample checks.
                if (float.IsNaN(v))
                    TestBytes.Error(d, o, 21);
                else
                    TestBytes.F32(d, o, v);
                o += 4;
            }
            return o;
        }

        private static void End(byte[] d, int o)
        {
            // An all-ones word ends the data of a page.
            TestBytes.U32(d, o, 0xFFFFFFFF);
        }

        /// <summary>
        /// Two pages, stored in reverse order: page 0 with two rows, a binary record, a gap, a mute and a stop;
        /// page 1 starts the record again.
        /// </summary>
        private static byte[] Record()
        {
            // The page numbered 0 is written in the second block and the page numbered 1 in the
            // first, so the expected order follows page number and time, not position in the
            // array.
            byte[] d = new byte[2 * PAGE];
            int o = SimpleHead(d, 1, 0, T0, 0, 0b11);
            o = Values(d, o, 20.5f, float.NaN);
            o = Values(d, o, 21f, 5f);
            // At 60 s, the time of the second row, the status sets bit 0, the door, and the alarm
            // bits are 0x0005.
            o = Record(d, o, 0xFFD0, T0.AddSeconds(60), 0x0001, alarms1: 0x0005);
            // A gap entry writes only the 0xFFC0 mark and a time, 8 bytes; the row after it at 180
            // s is expected with Interrupt set.
            TestBytes.U16(d, o + 2, 0xFFC0);
            TestBytes.Time(d, o + 4, T0.AddSeconds(180));
            o = Values(d, o + 8, 22f, 6f);
            // A mute record whose old status equals the new one, so the door gets no new sample.
            o = Record(d, o, 0xFFB1, T0.AddSeconds(200), 0x0001, oldStatus: 0x0001);
            // The 0xFFD1 record at 240 s is expected as RecOffFromDevice; no row follows it on
            // this page.
            o = Record(d, o, 0xFFD1, T0.AddSeconds(240), 0x0001, alarms1: 0x0005);
            End(d, o);

            // The second page starts one hour later; its head is expected as RecOn and its first
            // samples as interrupted.
            o = SimpleHead(d, 0, 1, T0.AddHours(1), 0, 0b11);
            o = Values(d, o, 23f, 7f);
            End(d, o);
            return d;
        }

        private static List<T> Of<T>(RecordData data, int channelId) where T : Sample
        {
            // Cast throws if a sample of the channel is not T, so a wrong sample type fails the
            // test.
            return data.Samples.Where(s => s.ChannelId == channelId).Cast<T>().ToList();
        }

        [Fact]
        public void DecodeGivesDeviceChannelsAndSamples()
        {
            CodecMultilogger codec = new CodecMultilogger(Record(), Config(), null, null, false);

            Assert.True(codec.Decode(), codec.ErrorReportsToString());
            RecordData data = codec.RecordData;

            Device device = Assert.Single(data.Devices);
            Assert.Equal(DevType.MultiLogger, device.Type);
            Assert.Equal(123456, device.SerialNumber);
            Assert.Equal("ML-16", device.ModelName);
            Assert.Equal("Cold room", device.Description);
            Assert.Equal(DevType.MultiLogger, data.GetDeviceType());

            Assert.Equal(4, data.Channels.Count);
            // The event channel, physical number 17, comes first, then the binary channel, then
            // the analog channels in configuration order; the unrecorded fourth channel is absent.
            Assert.Equal(17, Assert.IsType<EventChannel>(data.Channels[0]).PhysicalNumber);
            BinaryChannel door = Assert.IsType<BinaryChannel>(data.Channels[1]);
            // Signal name comes from the channel text, description from the input text, and state
            // titles from the device block.
            Assert.Equal(("Door", "Contact A", "Closed", "Open"), (door.SignalName, door.Description, door.StateLTitle, door.StateHTitle));
            AnalogChannel temp = Assert.IsType<AnalogChannel>(data.Channels[2]);
            Assert.Equal(("Temperature", "°C", (byte)1, "Probe T", 1), (temp.QuantityName, temp.QuantityUnit, temp.QuantityDecs, temp.Description, temp.PhysicalNumber));
            Assert.IsType<AnalogChannel>(data.Channels[3]);

            List<AnalogSample> t = Of<AnalogSample>(data, temp.Id);
            // Four rows across two pages: the 180 s row follows the gap and the last one the
            // restart.
            Assert.Equal(new[] { 20.5f, 21f, 22f, 23f }, t.Select(s => s.Value.Value));
            Assert.Equal(new[] { T0, T0.AddSeconds(60), T0.AddSeconds(180), T0.AddHours(1) }, t.Select(s => s.DateTime));
            Assert.Equal(new[] { true, false, true, true }, t.Select(s => s.Interrupt));
            // Alarm 1 is expected from the 60 s row through the 180 s row and cleared on the new
            // page.
            Assert.Equal(new[] { false, true, true, false }, t.Select(s => s.Alarm1State));
            List<AnalogSample> rh = Of<AnalogSample>(data, data.Channels[3].Id);
            Assert.Equal(FloatStateEnum.FloatInvalidValue, rh[0].Value.State);
            Assert.All(rh, s => Assert.False(s.Alarm1State));

            List<BinarySample> b = Of<BinarySample>(data, door.Id);
            // Door: low at the head, high from the 60 s record, low again on the new page; the
            // mute record with unchanged status adds no sample.
            Assert.Equal(new[] { false, true, false }, b.Select(s => s.State));
            Assert.Equal(new[] { true, false, true }, b.Select(s => s.Interrupt));
            Assert.True(b[1].Alarm1State);

            List<AlarmSampleMultilogger> alarms = Of<AlarmSampleMultilogger>(data, data.Channels[0].Id);
            // One alarm sample per page head (RecOn), per state record (None), per mute and per
            // stop; the gap entry adds none.
            Assert.Equal(new[] { AlarmAction.RecOn, AlarmAction.None, AlarmAction.MuteFromDevice, AlarmAction.RecOffFromDevice, AlarmAction.RecOn },
                alarms.Select(s => s.Action));
            // Alarm1States keeps the raw 0x0005 bits.
            Assert.Equal(5, alarms[1].Alarm1States);

            Assert.Equal(T0, data.MinDateTime);
            Assert.Equal(T0.AddHours(1), data.MaxDateTime);
        }

        [Fact]
        public void StatusWordSetsSystemStatesOfAlarmSamples()
        {
            byte[] d = new byte[PAGE];
            // Head status 0x0004 | 0x0400 is expected to give ExternalPowerLost and RtcError, and
            // 0x0008 alone MeasurementError.
            int o = SimpleHead(d, 0, 0, T0, 0x0004 | 0x0400, 0b11);
            o = Record(d, o, 0xFFD0, T0.AddSeconds(30), 0x0008);
            // This word differs from the one before only in bit 0, a door change, so four status
            // words yield three alarm samples, the third being the 50 s one with 0x0400 set again.
            o = Record(d, o, 0xFFD0, T0.AddSeconds(40), 0x0008 | 0x0001);
            o = Record(d, o, 0xFFD0, T0.AddSeconds(50), 0x0008 | 0x0400);
            End(d, o);

            CodecMultilogger codec = new CodecMultilogger(d, Config(), null, null, false);
            Assert.True(codec.Decode(), codec.ErrorReportsToString());

            List<AlarmSampleMultilogger> alarms = codec.RecordData.Samples.OfType<AlarmSampleMultilogger>().ToList();
            Assert.Equal(3, alarms.Count);
            Assert.True(alarms[0].ExternalPowerLost && alarms[0].RtcError && !alarms[0].MeasurementError);
            Assert.True(alarms[1].MeasurementError && !alarms[1].ExternalPowerLost);
            // Each neighbouring pair of alarm samples differs in its system states.
            Assert.False(alarms[0].EqualsSystemStates(alarms[1]));
            Assert.False(alarms[1].EqualsSystemStates(alarms[2]));
        }

        [Fact]
        public void BinaryChannelsKeepTheirOwnSampleTimes()
        {
            byte[] config = Config();
            // The fourth channel now records input 3 as a second binary channel; status bit 0 is
            // the door and bit 1 the window.
            Channel(config, 3, 1, 3, 0, "", "Window");
            Input(config, 3, 3, true, "Contact B");
            byte[] d = new byte[PAGE];
            int o = SimpleHead(d, 0, 0, T0, 0, 0b11);
            o = Record(d, o, 0xFFD0, T0.AddSeconds(60), 0x0001);
            // Both records share the 60 s time: the first raises the door, the second lowers it
            // and raises the window. The door's second change is expected 0.1 s later, at 60.1 s,
            // while the window's only change keeps 60 s.
            o = Record(d, o, 0xFFD0, T0.AddSeconds(60), 0x0002);
            End(d, o);

            CodecMultilogger codec = new CodecMultilogger(d, config, null, null, false);
            Assert.True(codec.Decode(), codec.ErrorReportsToString());

            BinaryChannel door = codec.RecordData.Channels.OfType<BinaryChannel>().First();
            BinaryChannel window = codec.RecordData.Channels.OfType<BinaryChannel>().Last();
            Assert.Equal(new[] { T0, T0.AddSeconds(60), T0.AddSeconds(60.1) }, Of<BinarySample>(codec.RecordData, door.Id).Select(s => s.DateTime));
            Assert.Equal(new[] { T0, T0.AddSeconds(60) }, Of<BinarySample>(codec.RecordData, window.Id).Select(s => s.DateTime));
        }

        [Fact]
        public void ExtendedHeadCarriesTheConfigurationAndAverageRows()
        {
            byte[] config = Config();
            // Set before the copy so the record head carries it; the test then expects average
            // channels.
            config[258] = 1;
            byte[] d = new byte[PAGE];
            // An extended head: the 0xFFE0 mark, the time, bytes 14 and 15, then 1280
            // configuration bytes from offset 256 placed at 16, so rows start at 16 + 1280 = 1296.
            TestBytes.U16(d, 2, 0xFFE0);
            TestBytes.Time(d, 4, T0);
            d[14] = 5;
            d[15] = 1;
            Array.Copy(config, 256, d, 16, 256 + 1024);
            // One average row holds value, minimum and maximum for each of the two analog
            // channels, 20/19/21 and 50/40/60.
            int o = Values(d, 1296, 20f, 19f, 21f, 50f, 40f, 60f);
            End(d, o);
            // Clearing the same bytes in the configuration given to the codec shows that the
            // description and the average setting are read from the record head.
            Array.Clear(config, 256, 256 + 1024);

            CodecMultilogger codec = new CodecMultilogger(d, config, null, null, false);

            Assert.True(codec.Decode(), codec.ErrorReportsToString());
            RecordData data = codec.RecordData;
            Assert.Equal("Cold room", data.Devices[0].Description);
            AnalogChannel temp = data.Channels.OfType<AnalogChannel>().First();
            Assert.True(temp.IsAverage);
            AnalogAverageSample s = Of<AnalogAverageSample>(data, temp.Id).Single();
            Assert.Equal((20f, 19f, 21f), (s.Value.Value, s.ValueMin.Value, s.ValueMax.Value));
        }

        [Fact]
        public void DeviceInformationIsDecodedWhenRequested()
        {
            byte[] info = new byte[512];
            // 0x13 then 0x02 is expected as 1.3.2: the first byte's two hex digits, then the
            // second byte.
            info[0] = 0x13;
            info[1] = 0x02;
            // The 512 bytes hold firmware at 0 and 1, internal temperature at 11, RAM occupancy at
            // 17, device time at 18, alarm bits at 22, sixteen 24-byte value entries from 32
            // (entry 15 at 32 + 360 = 392), and the end-of-PC-record time at 420.
            TestBytes.F32(info, 11, 24.5f);
            info[17] = 42;
            TestBytes.Time(info, 18, T0.AddDays(2));
            TestBytes.U16(info, 22, 0x0005);
            TestBytes.F32(info, 32 + 15 * 24, -3.5f);
            TestBytes.Time(info, 420, T0.AddDays(1));
            // Record information: firmware 0x0130, then the download time, 8 bytes.
            byte[] recInfo = new byte[8];
            TestBytes.U32(recInfo, 0, 0x0130);
            TestBytes.Time(recInfo, 4, T0.AddDays(3));

            CodecMultilogger codec = new CodecMultilogger(Record(), Config(), info, recInfo, true);

            Assert.True(codec.Decode(), codec.ErrorReportsToString());
            DeviceInfoMultilogger di = Assert.IsType<DeviceInfoMultilogger>(codec.RecordData.DeviceInfo);
            Assert.Equal("1.3.2", di.FirmwareToString);
            Assert.Equal(24.5f, di.IntTem.Value);
            Assert.Equal(42, di.RamOccP);
            Assert.Equal(T0.AddDays(2), di.DeviceTime);
            Assert.Equal(5, di.Alarm1);
            Assert.Equal(16, di.Values.Length);
            Assert.Equal(-3.5f, di.Values[15].Value.Value);
            Assert.Equal(T0.AddDays(1), di.EndPCRecTime);
            Assert.True(codec.RecordData.RecordInfo.IsValid);
            Assert.Equal(T0.AddDays(3), codec.RecordData.RecordInfo.DownloadTime);

            // With device information requested, a null block or one of 511 bytes makes Decode
            // fail.
            codec = new CodecMultilogger(Record(), Config(), null, null, true);
            Assert.False(codec.Decode());
            Assert.Equal(ErrorCodes.CODEC_DEVINFO_NULLDATA, codec.ErrorReports.Last().ErrorCode);

            codec = new CodecMultilogger(Record(), Config(), new byte[511], null, true);
            Assert.False(codec.Decode());
            Assert.Equal(ErrorCodes.CODEC_DEVINFO_BADLENGTH, codec.ErrorReports.Last().ErrorCode);
        }

        [Fact]
        public void BadRecordsAndConfigurationsAreReported()
        {
            // One full page plus 10 bytes: the short tail is the only report, at position 4096.
            byte[] tail = new byte[PAGE + 10];
            Array.Copy(Record(), 0, tail, 0, PAGE);
            CodecMultilogger codec = new CodecMultilogger(tail, Config(), null, null, false);
            Assert.False(codec.Decode());
            Assert.Equal(new[] { ErrorCodes.CODEC_TAIL_2_SHORT }, codec.ErrorReports.Select(r => r.ErrorCode));
            Assert.Equal(PAGE, codec.ErrorReports[0].Position);

            byte[] pages = Record();
            // A wrong mark on the page at 0 gives CODEC_UNEXPECTED_DATA, and the zeroed second
            // page adds CODEC_EMPTY_DATA, in that order.
            TestBytes.U16(pages, 2, 0x1234);
            Array.Clear(pages, PAGE, PAGE);
            codec = new CodecMultilogger(pages, Config(), null, null, false);
            Assert.False(codec.Decode());
            Assert.Equal(new[] { ErrorCodes.CODEC_UNEXPECTED_DATA, ErrorCodes.CODEC_EMPTY_DATA }, codec.ErrorReports.Select(r => r.ErrorCode));

            byte[] flags = new byte[PAGE];
            // Three analog flag bits, while the configuration records two analog channels.
            End(flags, SimpleHead(flags, 0, 0, T0, 0, 0b111));
            codec = new CodecMultilogger(flags, Config(), null, null, false);
            Assert.False(codec.Decode());
            Assert.Equal(ErrorCodes.CODEC_UNEXPECTED_HEADER, codec.ErrorReports.Single().ErrorCode);

            byte[] afterStop = Record();
            // The first page is rewritten so that a row of values follows a 0xFFD2 record at two
            // hours, where the decoder expects none.
            int o = SimpleHead(afterStop, 0, 1, T0.AddHours(1), 0, 0b11);
            o = Record(afterStop, o, 0xFFD2, T0.AddHours(2), 0);
            Values(afterStop, o, 1f, 2f);
            End(afterStop, o + 8);
            codec = new CodecMultilogger(afterStop, Config(), null, null, false);
            Assert.False(codec.Decode());
            Assert.Equal(ErrorCodes.CODEC_DONTCARE2_UNEXPECTEDDATA, codec.ErrorReports.Single().ErrorCode);

            // A configuration shorter than expected and a null record each give exactly one
            // report.
            codec = new CodecMultilogger(Record(), new byte[100], null, null, false);
            Assert.False(codec.Decode());
            Assert.Equal(ErrorCodes.CODEC_CONFIG_BADLENGTH, codec.ErrorReports.Single().ErrorCode);

            codec = new CodecMultilogger(null, Config(), null, null, false);
            Assert.False(codec.Decode());
            Assert.Equal(ErrorCodes.CODEC_RECORD_NULLDATA, codec.ErrorReports.Single().ErrorCode);
        }

        [Fact]
        public void ChannelsAndDeviceAreCreatedFromConfiguration()
        {
            ConfigurationMultiLogger config = new ConfigurationMultiLogger();
            ConfigurationBuilderMultiloggerError error;
            // The builder rejects 10 bytes as InvalidLength and accepts the full 65536-byte
            // configuration into the same object.
            Assert.False(new ConfigurationBuilderMultilogger(null).DecodeForRecord(new byte[10], config, out error));
            Assert.Equal(ConfigurationBuilderMultiloggerError.InvalidLength, error);
            Assert.True(new ConfigurationBuilderMultilogger(null).DecodeForRecord(Config(), config, out error));

            Device device = CodecMultilogger.CreateDevice(config);
            // KindActual comes from byte 0, KindUnique from the 16-bit word at 1, the serial from
            // BCD; the device keeps the configuration object itself.
            Assert.Equal((3, 0x0107, 123456), (device.KindActual, device.KindUnique, device.SerialNumber));
            Assert.Same(config, device.Config);

            // The first argument selects an average channel.
            AnalogChannel analog = CodecMultilogger.CreateAnalogChannel(true, config, config.Channels[0]);
            Assert.True(analog.IsAverage);
            // The fourth channel uses input 5, which has no input slot, and gets a fixed
            // description; the third channel, on binary input 2, throws.
            Assert.Equal("Channel without an input", CodecMultilogger.CreateAnalogChannel(false, config, config.Channels[3]).Description);
            Assert.Throws<InvalidOperationException>(() => CodecMultilogger.CreateAnalogChannel(false, config, config.Channels[2]));

            BinaryChannel binary;
            // A binary channel needs a binary input: the analog first channel and the input-less
            // fourth channel both throw InvalidOperationException.
            Assert.True(CodecMultilogger.CreateBinaryChannel(config, config.Channels[2], out binary));
            Assert.Equal("Open", binary.StateHTitle);
            Assert.Throws<InvalidOperationException>(() => CodecMultilogger.CreateBinaryChannel(config, config.Channels[0], out binary));
            Assert.Throws<InvalidOperationException>(() => CodecMultilogger.CreateBinaryChannel(config, config.Channels[3], out binary));
        }
    }
}
