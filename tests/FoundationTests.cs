/*
 * Checks the shared pieces the codecs build on: the not-yet-implemented SGX codec and its
 * error-report text, the resource texts of alarm actions and interrupt causes, firmware
 * formatting, DisplayValue and record-information parsing, and device type names. Each test builds
 * its own objects or bytes and asserts only on their results.
 */
using System;
using Melvitia.Errors;
using Melvitia.MSXUtils;
using Melvitia.RecordCodecs.Code.Codecs;
using Melvitia.Types;
using Melvitia.Utils.ConvertUtils;
using Xunit;

namespace Melvitia.RecordCodecs.Tests
{
    public class FoundationTests
    {
        [Fact]
        public void SgxSensorDecodeReportsNotYetImplemented()
        {
            CodecSgxSensor codec = new CodecSgxSensor(new byte[0]);

            Assert.False(codec.Decode());
            ErrorReport report = Assert.Single(codec.ErrorReports);
            Assert.Equal(ErrorCodes.REPORT_ERROR_NOT_YET_IMPLEMENTED, report.ErrorCode);
        }

        [Fact]
        public void ErrorReportsListEveryCodeAndPositionAndTellWhetherConfigurationExists()
        {
            // After Decode the only report is the not-yet-implemented one, and configuration still
            // counts as existing; adding a ConfigInvalidLength report makes ConfigurationExists
            // false.
            CodecSgxSensor codec = new CodecSgxSensor(new byte[0]);
            codec.Decode();
            Assert.True(codec.ConfigurationExists());

            codec.ErrorReports.Add(new ErrorReport(7, ErrorCodes.ConfigInvalidLength));

            // Reports are expected as CODE at position N, joined by a semicolon and a space in the
            // order they were added.
            Assert.Equal("REPORT_ERROR_NOT_YET_IMPLEMENTED at position 0; ConfigInvalidLength at position 7",
                codec.ErrorReportsToString());
            Assert.False(codec.ConfigurationExists());
        }

        [Fact]
        public void ActionAndCauseTextsComeFromResources()
        {
            foreach (AlarmAction action in AlarmAction.AllAlarmActions)
                Assert.NotNull(action.ToString());
            Assert.Equal("Recording started", AlarmAction.RecOn.ToString());
            // Unknown numbers map to the shared Unknown instance, so Assert.Same holds and not
            // just equality.
            Assert.Same(AlarmAction.Unknown, AlarmAction.FromInt(99));

            foreach (InterruptCause cause in InterruptCause.AllInterruptCauses)
                Assert.False(string.IsNullOrEmpty(cause.ToString()));
            Assert.Equal("Memory full", InterruptCause.MemoryFull.ToString());
            Assert.Same(InterruptCause.Unknown, InterruptCause.FromInt(-1));
        }

        [Fact]
        public void DeviceInfoFormatsFirmware()
        {
            DeviceInfo info = new DeviceInfo { Firmware = new byte[] { 0x12, 0x0F }, FirmwareX = new byte[] { 1, 2, 10, 5 } };

            // Firmware byte 0x12 splits into its hex digits 1 and 2; the second byte 0x0F is shown
            // as hex 0F or decimal 15.
            Assert.Equal("1.2.0F", info.FirmwareHexToString);
            Assert.Equal("1.2.15", info.FirmwareToString);
            // FirmwareX {1, 2, 10, 5}: the hex binding gives 1-2-A.5, while the plain text pads
            // the last part to two digits, 10.05.
            Assert.Equal("1-2-A.5", info.FirmwareXHexBinding);
            Assert.Equal("1-2-10.05", info.FirmwareXToString);
        }

        [Fact]
        public void DisplayValueDecodesValuesStatesAndTimes()
        {
            // DisplayValue reads 24 bytes from its index: value, minimum and maximum at 2, 6 and
            // 10, then the clear, minimum and maximum times at 14, 18 and 22, ending exactly at
            // 26.
            byte[] raw = new byte[26];
            TestBytes.F32(raw, 2, 21.5f);
            // Stored error 21 is expected as FloatInvalidValue and error 3 as SensorFailed, each
            // keeping its number as the value.
            TestBytes.Error(raw, 6, 21);
            TestBytes.Error(raw, 10, 3);
            TestBytes.Time(raw, 14, new DateTime(2026, 1, 2, 3, 4, 5));
            TestBytes.Time(raw, 18, new DateTime(2026, 1, 2, 4, 0, 0));
            TestBytes.Time(raw, 22, new DateTime(2026, 1, 2, 5, 0, 0));

            DisplayValue value = new DisplayValue(raw, 2);

            Assert.Equal(21.5f, value.Value.Value);
            Assert.Equal(FloatStateEnum.FloatValue, value.Value.State);
            Assert.Equal(FloatStateEnum.FloatInvalidValue, value.ValueMin.State);
            Assert.Equal(21f, value.ValueMin.Value);
            Assert.Equal(FloatStateEnum.SensorFailed, value.ValueMax.State);
            Assert.Equal(3f, value.ValueMax.Value);
            Assert.Equal(new DateTime(2026, 1, 2, 3, 4, 5), value.ClrTime);
            Assert.Equal(new DateTime(2026, 1, 2, 4, 0, 0), value.MinTime);
            Assert.Equal(new DateTime(2026, 1, 2, 5, 0, 0), value.MaxTime);

            // A negative index, a null array, and index 3, where 24 bytes would need 27, are each
            // expected to throw ArgumentException.
            Assert.Throws<ArgumentException>(() => new DisplayValue(raw, -1));
            Assert.Throws<ArgumentException>(() => new DisplayValue(null, 0));
            Assert.Throws<ArgumentException>(() => new DisplayValue(raw, 3));
        }

        [Fact]
        public void RecordInformationIsValidOnlyFromItsBytes()
        {
            // Eight bytes: a 4-byte firmware version, then the download time; null or a 7-byte
            // array gives IsValid false.
            byte[] raw = new byte[8];
            TestBytes.U32(raw, 0, 0x0203);
            TestBytes.Time(raw, 4, new DateTime(2026, 5, 6, 7, 8, 9));

            RecordInformation info = MSXCodec.ParseRecordInformation(raw);

            Assert.True(info.IsValid);
            Assert.Equal(0x0203, info.FirmwareVersion);
            Assert.Equal(new DateTime(2026, 5, 6, 7, 8, 9), info.DownloadTime);
            Assert.False(MSXCodec.ParseRecordInformation(null).IsValid);
            Assert.False(MSXCodec.ParseRecordInformation(new byte[7]).IsValid);
        }

        [Fact]
        public void DeviceTypesNameKnownTypesAndSayUnknownOnes()
        {
            DeviceTypes types = new DeviceTypes();

            Assert.Equal("RS logger TH", types.GetName(3));
            // Unknown types are named with the number as four hex digits: 0x999 gives 0x0999.
            Assert.Equal("Unknown device type 0x0999", types.GetName(0x999));
        }
    }
}
