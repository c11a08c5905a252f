/*
 * Tests the ULogger codec and its configuration decoder. Config builds a 64 KiB + 512 byte
 * configuration image with 128-byte channel blocks from offset 768, and Record builds one
 * 4096-byte data page of tagged entries. Decoded runs CodecULogger without device info and asserts
 * success. The tests check decoded devices, channels, samples, binary and modem records, computed
 * humidity quantities, device info, error codes and a second device from an extended head. The
 * last test runs the same configuration bytes through ConfigurationBuilderHelper.DecodeConf.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Melvitia.Configuration.Builder.ULogger;
using Melvitia.Configuration.Types;
using Melvitia.Configuration.Types.ULogger;
using Melvitia.Errors;
using Melvitia.RecordCodecs.ULogger;
using Melvitia.Types;
using Xunit;

namespace Melvitia.RecordCodecs.Tests
{
    public class ULoggerTests
    {
        private static readonly DateTime T0 = new DateTime(2026, 4, 1, 12, 0, 0);
        /// <summary>
        /// The same firmware bytes go to the codec and to DecodeConf.
        /// </summary>
        private static readonly byte[] FW = new byte[] { 1, 0 };
        /// <summary>
        /// Data is built and decoded in pages of this size. A two-page record is 8192 bytes.
        /// </summary>
        private const int PAGE = 4096;

        /// <summary>
        /// Channel 1 temperature with alarm 1, channel 2 humidity, channel 3 binary input 1 with alarm 1, and with
        /// <paramref name="pressure"/> channel 4 pressure in hPa; interval code 6 (60 s).
        /// </summary>
        internal static byte[] Config(bool pressure = false, bool fahrenheit = false)
        {
            // A 65536-byte all-zero array is expected to be rejected as not a ULogger
            // configuration.
            byte[] c = new byte[64 * 1024 + 512];
            c[0] = 4;
            TestBytes.U16(c, 1, 0x0203);
            // Written as 0x20260001 but expected back as SerialNumber 20260001, so the hex digits
            // are read as decimal digits.
            TestBytes.U32(c, 4, 0x20260001);
            TestBytes.Str(c, 8, "U-TH");
            // Byte 512 comes back as RecordInterval 6.
            c[512] = 6;
            c[515] = (byte)(fahrenheit ? 1 : 0);
            // This default pressure is used for computed quantities unless the record has a
            // pressure channel.
            TestBytes.F32(c, 520, 1013.25f);
            TestBytes.Str(c, 528, "Store");
            // These two texts become the binary channel's StateHTitle and StateLTitle.
            TestBytes.Str(c, 592, "Open");
            TestBytes.Str(c, 608, "Shut");
            // Channels 1 and 3 include flag 4. DecodeConf reports Alarms[0] enabled for exactly
            // these two channels.
            Channel(c, 0, 1 | 2 | 4, ChannelTypeEnum.Temperature, fahrenheit ? "°F" : "°C", "Temperature");
            Channel(c, 1, 1 | 2, ChannelTypeEnum.RelativeHumidity, "%", "Humidity");
            Channel(c, 2, 1 | 2 | 4, ChannelTypeEnum.BinaryInput1State, "", "Door");
            if (pressure)
                Channel(c, 3, 1 | 2, ChannelTypeEnum.AtmosphericPressure, "hPa", "Pressure");
            return c;
        }

        private static void Channel(byte[] c, int i, byte flags, ChannelTypeEnum type, string unit, string text)
        {
            // Blocks are 128 bytes from offset 768, so index 3 starts at 1152. Byte 2 stores the
            // one-based channel number. Unit and text are raw Latin-1 with no length byte.
            int o = 768 + i * 128;
            c[o] = flags;
            c[o + 1] = (byte)type;
            c[o + 2] = (byte)(i + 1);
            c[o + 3] = 1;
            TestBytes.Str(c, o + 16, unit);
            TestBytes.Str(c, o + 32, text);
        }

        /// <summary>
        /// Writes the floats back to back and returns the offset after the last one.
        /// </summary>
        private static int Values(byte[] d, int o, params float[] values)
        {
            foreach (float v in values)
            {
                TestBytes.F32(d, o, v);
                o += 4;
            }
            return o;
        }

        /// <summary>
        /// One page: a simple head, two rows, a binary record and a modem-error record.
        /// </summary>
        private static byte[] Record(bool pressure = false, float t1 = 25f, float t2 = 20f)
        {
            // Without pressure, the layout is: head fields up to 23, rows at 24 and 32, the binary
            // entry at 40, the modem entry at 52 and the 0xFFFFFFFF terminator at 64.
            byte[] d = new byte[PAGE];
            TestBytes.U16(d, 2, 0xFFE3);
            TestBytes.Time(d, 4, T0);
            d[12] = 1;
            d[13] = 6;
            // Bit 3 is added only together with the pressure channel at index 3, and each row then
            // holds three floats instead of two.
            d[14] = (byte)(pressure ? 0b1011 : 0b0011);
            d[17] = 1;
            int o = 24;
            o = pressure ? Values(d, o, t1, 60f, 950f) : Values(d, o, t1, 60f);
            o = pressure ? Values(d, o, t2, 50f, 1000f) : Values(d, o, t2, 50f);
            TestBytes.U16(d, o, 0x0001);
            TestBytes.U16(d, o + 2, 0xFFD4);
            TestBytes.Time(d, o + 4, T0.AddSeconds(60));
            // Byte 0x05 yields the two door states, false then true, with Alarm1 set on the true
            // state.
            d[o + 8] = 0x05;
            o += 12;
            TestBytes.U16(d, o, 0x0001);
            TestBytes.U16(d, o + 2, 0xFFD8);
            TestBytes.Time(d, o + 4, T0.AddSeconds(70));
            // The four bytes 0x41, 0xB3, 5 and 2 come back in this order as ModemErrorCode
            // 0x41B30502.
            d[o + 8] = 0x41;
            d[o + 9] = 0xB3;
            d[o + 10] = 5;
            d[o + 11] = 2;
            TestBytes.U32(d, o + 12, 0xFFFFFFFF);
            return d;
        }

        private static CodecULogger Decoded(byte[] data, byte[] config, List<ComputedQuantitiesEnum> quantities = null)
        {
            // Device info is passed as null with the flag false, so it is not required.
            CodecULogger codec = new CodecULogger(data, config, null, null, false, FW);
            // A null list leaves the codec's default computed quantities, which here add five
            // channels.
            if (quantities != null)
                codec.ComputedQuantities = quantities;
            Assert.True(codec.Decode(), codec.ErrorReportsToString());
            return codec;
        }

        private static float First(RecordData data, string quantity)
        {
            // Single throws unless exactly one analog channel has that quantity name.
            Channel channel = data.Channels.OfType<AnalogChannel>().Single(c => c.QuantityName == quantity);
            return data.Samples.OfType<AnalogSample>().First(s => s.ChannelId == channel.Id).Value.Value;
        }

        [Fact]
        public void DecodeGivesChannelsSamplesModemErrorsAndComputedQuantities()
        {
            RecordData data = Decoded(Record(), Config()).RecordData;

            Device device = Assert.Single(data.Devices);
            Assert.Equal((DevType.ULogger, "U-TH", "Store", 20260001), (device.Type, device.ModelName, device.Description, device.SerialNumber));
            // The decoder adds an event channel (physical 9) and a modem channel ahead of the
            // configured ones. Analog channels start at index 3.
            Assert.Equal(9, Assert.IsType<EventChannel>(data.Channels[0]).PhysicalNumber);
            ModemChannel modem = Assert.IsType<ModemChannel>(data.Channels[1]);
            BinaryChannel door = Assert.IsType<BinaryChannel>(data.Channels[2]);
            Assert.Equal(("Door", "Open", "Shut"), (door.SignalName, door.StateHTitle, door.StateLTitle));
            Assert.Equal(new[] { "Temperature", "Humidity", "Absolute humidity", "Specific humidity", "Mixing ratio", "Specific enthalpy", "Humidex" },
                data.Channels.OfType<AnalogChannel>().Select(c => c.QuantityName));

            List<AnalogSample> t = data.Samples.OfType<AnalogSample>().Where(s => s.ChannelId == data.Channels[3].Id).ToList();
            Assert.Equal(new[] { 25f, 20f }, t.Select(s => s.Value.Value));
            // The first sample of the record is marked as an interrupt.
            Assert.Equal(new[] { true, false }, t.Select(s => s.Interrupt));
            Assert.Equal(new[] { false, true }, t.Select(s => s.Alarm1State));

            List<BinarySample> b = data.Samples.OfType<BinarySample>().ToList();
            Assert.Equal(new[] { false, true }, b.Select(s => s.State));
            Assert.True(b[1].Alarm1State);
            // The event channel receives one alarm sample per action, RecOn first.
            Assert.Equal(new[] { AlarmAction.RecOn, AlarmAction.None },
                data.Samples.Where(s => s.ChannelId == data.Channels[0].Id).Cast<AlarmSampleULogger>().Select(s => s.Action));

            ModemSampleULogger m = Assert.IsType<ModemSampleULogger>(Assert.Single(data.Samples, s => s.ChannelId == modem.Id));
            Assert.Equal(AlarmAction.ModemSendingError, m.Action);
            Assert.Equal(0x41B30502u, m.ModemErrorCode);
            Assert.True(m.MessageBufferOverrun && m.SendingAlarmSMSFailed && m.NotSentToRecipient0 && m.NotSentToRecipient1);
            Assert.False(m.SendingOtherSMSFailed || m.NotSentToRecipient2);

            // 25 °C, 60 %, 101325 Pa
            Assert.Equal(13.78, First(data, "Absolute humidity"), 2);
            Assert.Equal(11.72, First(data, "Specific humidity"), 2);
            Assert.Equal(11.86, First(data, "Mixing ratio"), 2);
            Assert.Equal(55.36, First(data, "Specific enthalpy"), 1);
            Assert.Equal(29.98, First(data, "Humidex"), 1);
        }

        [Fact]
        public void BinaryChannelsKeepTheirOwnSampleTimes()
        {
            byte[] config = Config();
            Channel(config, 3, 1, ChannelTypeEnum.BinaryInput2State, "", "Window");
            byte[] d = Record();
            // Bytes 52 to 63 held the modem entry. A second binary entry with first word 2 and the
            // same time replaces it.
            Array.Clear(d, 52, 12);
            TestBytes.U16(d, 52, 0x0002);
            TestBytes.U16(d, 54, 0xFFD4);
            TestBytes.Time(d, 56, T0.AddSeconds(60));

            RecordData data = Decoded(d, config).RecordData;

            List<BinaryChannel> binary = data.Channels.OfType<BinaryChannel>().ToList();
            // The door gets a sample at T0 and one at T0 + 60 s from the first entry, then a third
            // at T0 + 60.1 s: the same timestamp again on the same channel is moved by 0.1 s. The
            // window channel keeps T0 + 60 s.
            Assert.Equal(new[] { T0, T0.AddSeconds(60), T0.AddSeconds(60.1) }, data.Samples.Where(s => s.ChannelId == binary[0].Id).Select(s => s.DateTime));
            Assert.Equal(new[] { T0, T0.AddSeconds(60) }, data.Samples.Where(s => s.ChannelId == binary[1].Id).Select(s => s.DateTime));
        }

        [Fact]
        public void ComputedQuantitiesUseMeasuredPressureAndDegreesCelsius()
        {
            // Fahrenheit config with 77 and 68 °F, and measured pressures of 950 and 1000 hPa.
            RecordData data = Decoded(Record(pressure: true, t1: 77f, t2: 68f), Config(pressure: true, fahrenheit: true)).RecordData;

            // The temperature channel keeps the Fahrenheit value, while the quantities below are
            // computed from 25 °C.
            Assert.Equal(77f, First(data, "Temperature"));
            // 25 °C, 60 %, 95000 Pa
            Assert.Equal(13.78, First(data, "Absolute humidity"), 2);
            Assert.Equal(12.67, First(data, "Mixing ratio"), 2);
            Assert.Equal(57.40, First(data, "Specific enthalpy"), 1);
        }

        [Fact]
        public void ComputedQuantitiesSetterLimitsComputedChannels()
        {
            List<ComputedQuantitiesEnum> quantities = new List<ComputedQuantitiesEnum>
            {
                ComputedQuantitiesEnum.HumIndexComputedQuantityType, ComputedQuantitiesEnum.AbsHumidityComputedQuantityType
            };

            RecordData data = Decoded(Record(), Config(), quantities).RecordData;

            // The channels follow this order, not the requested order (Humidex was listed first).
            Assert.Equal(new[] { "Temperature", "Humidity", "Absolute humidity", "Humidex" },
                data.Channels.OfType<AnalogChannel>().Select(c => c.QuantityName));
            // 2 rows × 4 analog channels = 8 samples.
            Assert.Equal(2 * 4, data.Samples.OfType<AnalogSample>().Count());

            data = Decoded(Record(), Config(), new List<ComputedQuantitiesEnum>()).RecordData;
            // An empty list leaves only the two measured channels.
            Assert.Equal(2, data.Channels.OfType<AnalogChannel>().Count());
        }

        [Fact]
        public void DeviceInformationIsDecodedAndMissingPartsAreReported()
        {
            byte[] info = new byte[512];
            // Bytes 0x21 and 0x05 give the firmware text "2.1.5".
            info[0] = 0x21;
            info[1] = 0x05;
            info[13] = 17;
            TestBytes.Time(info, 14, T0.AddDays(1));
            info[18] = 3;
            // Value blocks are 24 bytes from offset 24, so index 7 starts at 192.
            TestBytes.F32(info, 24 + 7 * 24, 12.5f);
            TestBytes.F32(info, 224, 31f);
            info[232] = 9;

            CodecULogger codec = new CodecULogger(Record(), Config(), info, null, true, FW);
            Assert.True(codec.Decode(), codec.ErrorReportsToString());
            DeviceInfoULogger di = Assert.IsType<DeviceInfoULogger>(codec.RecordData.DeviceInfo);
            Assert.Equal(("2.1.5", (byte)17, T0.AddDays(1), (byte)3), (di.FirmwareToString, di.MemOccP, di.DeviceTime, di.Alarm1));
            Assert.Equal(12.5f, di.Values[7].Value.Value);
            Assert.Equal((31f, (byte)9), (di.IntTemp.Value, di.A0));
            // No record info was passed, so it stays invalid.
            Assert.False(codec.RecordData.RecordInfo.IsValid);

            (byte[] data, byte[] config, byte[] devInfo, ErrorCodes code)[] cases =
            {
                (null, Config(), info, ErrorCodes.MissingDecodingData),
                (Record(), new byte[65536], info, ErrorCodes.DecodingConfigIsNotULogger),
                (Record(), Config(), null, ErrorCodes.MissingDevInfoParam),
                (Record(), Config(), new byte[256], ErrorCodes.MissingDevInfoParamSize),
            };
            foreach (var c in cases)
            {
                codec = new CodecULogger(c.data, c.config, c.devInfo, null, true, FW);
                Assert.False(codec.Decode());
                // Last is used because a failing decode may add more than one report.
                Assert.Equal(c.code, codec.ErrorReports.Last().ErrorCode);
            }
        }

        [Fact]
        public void ExtendedHeadWithOtherConfigurationStartsNewDevice()
        {
            byte[] config = Config();
            byte[] d = new byte[2 * PAGE];
            Array.Copy(Record(), d, PAGE);
            int o = PAGE;
            TestBytes.U16(d, o, 1);
            // The second page starts with an extended head tagged 0xFFE2, time T0 + 1 h.
            TestBytes.U16(d, o + 2, 0xFFE2);
            TestBytes.Time(d, o + 4, T0.AddHours(1));
            d[o + 12] = 2;
            d[o + 13] = 1;
            // Copies 1280 configuration bytes from offset 512 into the page at 16. Config offset
            // 528 lands at page offset 32, where "Cellar" replaces "Store".
            Array.Copy(config, 512, d, o + 16, 256 + 1024);
            TestBytes.Str(d, o + 16 + 16, "Cellar");
            // Rows follow the copied configuration at 16 + 1280 = 1296. A single row of 10 and 70.
            o = Values(d, o + 1296, 10f, 70f);
            TestBytes.U32(d, o, 0xFFFFFFFF);

            RecordData data = Decoded(d, config).RecordData;

            Assert.Equal(new[] { "Store", "Cellar" }, data.Devices.Select(x => x.Description));
            Channel temp = data.Channels.OfType<AnalogChannel>().Last(c => c.QuantityName == "Temperature");
            // The changed configuration starts a second device with Id 2. Its first sample is an
            // interrupt at the head's time.
            Assert.Equal(2, temp.DeviceId);
            AnalogSample s = data.Samples.OfType<AnalogSample>().Single(x => x.ChannelId == temp.Id);
            Assert.Equal((10f, true, T0.AddHours(1)), (s.Value.Value, s.Interrupt, s.DateTime));
        }

        [Fact]
        public void DecodeConfReturnsConfigurationOrThrows()
        {
            ConfigurationULogger config = ConfigurationBuilderHelper.DecodeConf(new FirmwareMelvitiaType(FW), Config(pressure: true));

            Assert.Equal(("U-TH", (byte)6, 1013.25f), (config.Model, config.RecordInterval, config.PressureDefaultAtmospheric));
            Assert.Equal(new[] { true, false, true, false }, config.Channels.Take(4).Select(c => c.Alarms[0].Enabled));
            Assert.True(config.Channels[2].IsBinar);
            Assert.Equal(ChannelTypeEnum.AtmosphericPressure, config.Channels[3].Type);
            // DecodeConf with no firmware and a 1000-byte array throws a plain Exception whose
            // message names the invalid length.
            Exception e = Assert.Throws<Exception>(() => ConfigurationBuilderHelper.DecodeConf(null, new byte[1000]));
            Assert.Contains("InvalidLength", e.Message);
        }
    }
}
