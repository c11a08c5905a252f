/*
 * Tests the WebSensor2 configuration code. Model fills every property of the model and its
 * channels with distinct values by reflection, so a dropped or swapped field shows up as a
 * mismatch after a round trip. The tests encode into a full memory image or the shorter
 * remote-configuration buffer and decode it back, and check the page CRCs and the preserving
 * encode mode. They also cover the configuration identifier text, the transfer package, firmware
 * version parsing and text lookups in the device definitions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols.WebSensor2Protocol;
using Melvitia.Configuration.Builder.WebSensor2;
using Melvitia.Utils.CalcUtils;
using Xunit;

namespace Melvitia.RecordCodecs.Tests
{
    public class WebSensor2Tests
    {
        /// <summary>
        /// The remote configuration does not carry these fields, so the remote round trip leaves
        /// them out of the comparison.
        /// </summary>
        private static readonly string[] FACTORY_AND_CALIBRATION =
        {
            "ProductID", "Kind", "CustID", "HWDevice", "HWPress", "HWCO2", "HWIncl", "CO2Mode", "Model", "FirmwareInfo", "MacAddress",
            "SerNum", "BattChange", "Value1", "Adc1", "Value2", "Adc2", "CalK", "CalQ", "CalibDate", "CalibExp", "CalibInt"
        };

        /// <summary>Gives every property of <paramref name="target"/> a value of its own, numbered from <paramref name="seed"/>.</summary>
        private static void Fill(object target, int seed)
        {
            // The counter is raised before each property, so the first one gets seed + 1. With
            // seed 0, a first uint property becomes 10000001, which is the ProductID expected
            // later.
            int i = seed;
            foreach (PropertyInfo p in target.GetType().GetProperties())
            {
                i++;
                Type t = p.PropertyType;
                object value =
                    t == typeof(byte) ? (byte)i :
                    t == typeof(ushort) ? (ushort)(1000 + i) :
                    t == typeof(uint) ? (uint)(10000000 + i) :
                    t == typeof(float) ? i + 0.5f :
                    t == typeof(string) ? "v" + i :
                    t == typeof(byte[]) ? new byte[] { (byte)i, 2, 3, 4 } :
                    t == typeof(float[]) ? Enumerable.Range(i, 8).Select(x => x + 0.25f).ToArray() :
                    null;
                // Properties of other types, such as the channel array, are left unchanged.
                if (value != null)
                    p.SetValue(target, value);
            }
        }

        private static WebSensor2ConfModel Model()
        {
            WebSensor2ConfModel model = new WebSensor2ConfModel();
            Fill(model, 0);
            // Each channel is filled from seed 100 + 10 × index, giving every channel its own
            // values.
            model.Channels = new WebSensor2ConfModel.Channel[WebSensor2ConfBuilder.CHANNELS_CNT];
            for (int c = 0; c < model.Channels.Length; c++)
            {
                model.Channels[c] = new WebSensor2ConfModel.Channel();
                Fill(model.Channels[c], 100 + 10 * c);
            }
            return model;
        }

        /// <summary>Asserts the decoded object holds what was encoded; fixed-size byte fields keep zeros after the value.</summary>
        private static void AssertSame(object expected, object actual, IEnumerable<string> skip)
        {
            foreach (PropertyInfo p in expected.GetType().GetProperties())
            {
                // Channels are compared separately, and ConfID is produced by the encoder, so
                // neither can match field by field.
                if (skip.Contains(p.Name) || p.Name == "Channels" || p.Name == "ConfID")
                    continue;
                object e = p.GetValue(expected), a = p.GetValue(actual);
                if (e is byte[] bytes)
                    Assert.Equal(bytes, ((byte[])a).Take(bytes.Length));
                else
                    Assert.Equal(e, a);
            }
        }

        private static void AssertChannels(WebSensor2ConfModel expected, WebSensor2ConfModel actual)
        {
            for (int c = 0; c < WebSensor2ConfBuilder.CHANNELS_CNT; c++)
                AssertSame(expected.Channels[c], actual.Channels[c], new string[0]);
        }

        [Fact]
        public void EncodeThenDecodeGivesTheModelBackWithSealedPages()
        {
            WebSensor2ConfModel model = Model();
            // SW_CONF_MEM_ADDRESS_LEN is the size of the full image.
            byte[] image = new byte[WebS2ConfMemHelper.SW_CONF_MEM_ADDRESS_LEN];

            // Passing false makes the encode write the factory and calibration sections as well.
            new WebSensor2ConfBuilder(encodePreservesFactoryCalibAdmin: false).Encode(model, image);
            WebSensor2ConfModel decoded = WebSensor2ConfBuilder.Decode(image);

            AssertSame(model, decoded, new string[0]);
            AssertChannels(model, decoded);
            // The encoder generates ConfID: "MV", 12 digits and two hex digits.
            Assert.Matches("^MV[0-9]{12}[0-9A-F]{2}$", decoded.ConfID);
            List<int> pages = WebS2ConfMemHelper.GetPageSwAddresses(WebS2ConfSection.WEBS2_VALUES).ToList();
            Assert.Equal(15, pages.Count);
            foreach (int page in pages)
            {
                // Every values page carries a CRC-16 of its first 254 bytes, stored high byte
                // first in bytes 254 and 255.
                ushort crc = Crc16.CalcCRC16(image, page, 254);
                Assert.Equal(new[] { (byte)(crc >> 8), (byte)crc }, image.Skip(page + 254).Take(2));
            }
            byte[] other = new byte[image.Length];
            // Changing one field of channel 7 must change the CRC of that channel's page, which
            // starts at 7 × 0x100 into the channel section.
            model.Channels[7].CalcC = -1f;
            new WebSensor2ConfBuilder(encodePreservesFactoryCalibAdmin: false).Encode(model, other);
            int lastChannel = WebS2ConfMemHelper.GetSwAddr(WebS2ConfSection.WEBS2_CHANN, 7 * 0x100);
            Assert.NotEqual(image.Skip(lastChannel + 254).Take(2), other.Skip(lastChannel + 254).Take(2));
        }

        [Fact]
        public void PreservingEncodeLeavesFactoryAndCalibrationAsTheyWere()
        {
            byte[] image = new byte[WebS2ConfMemHelper.SW_CONF_MEM_ADDRESS_LEN];
            new WebSensor2ConfBuilder(encodePreservesFactoryCalibAdmin: false).Encode(Model(), image);
            byte[] before = (byte[])image.Clone();
            WebSensor2ConfModel changed = Model();
            // These factory fields are changed, yet the preserving encode must leave them in the
            // image.
            changed.SerNum = 999;
            changed.Model = "other";
            changed.DescDev = "changed";

            // The default constructor preserves the factory, calibration and admin sections.
            new WebSensor2ConfBuilder().Encode(changed, image);
            WebSensor2ConfModel decoded = WebSensor2ConfBuilder.Decode(image);

            foreach (WebS2ConfSection section in new[] { WebS2ConfSection.WEBS2_AB, WebS2ConfSection.WEBS2_CAL })
            {
                int start = WebS2ConfMemHelper.GetSwAddr(section, 0);
                // The first 0x100 bytes of both sections are byte-for-byte unchanged.
                Assert.Equal(before.Skip(start).Take(0x100), image.Skip(start).Take(0x100));
            }
            // The user field DescDev is still written, while ProductID keeps its filled value
            // 10000001.
            Assert.Equal((10000001u, "changed"), (decoded.ProductID, decoded.DescDev));
        }

        [Fact]
        public void RemoteConfigurationRoundTripsAndRefusesShortBuffers()
        {
            WebSensor2ConfModel model = Model();
            byte[] remote = new byte[WebS2ConfMemHelper.REMOTE_CONF_DATA_LEN];

            new WebSensor2ConfBuilder(encodePreservesFactoryCalibAdmin: false).EncodeRemoteConf(model, remote);
            WebSensor2ConfModel decoded = WebSensor2ConfBuilder.DecodeRemoteConf(remote);

            AssertSame(model, decoded, FACTORY_AND_CALIBRATION);
            AssertChannels(model, decoded);
            // The serial number is not carried remotely and decodes as 0.
            Assert.Equal(0u, decoded.SerNum);
            byte[] shortBuffer = new byte[WebS2ConfMemHelper.REMOTE_CONF_DATA_LEN - 1];
            // A buffer one byte short throws ArgumentOutOfRangeException for remote encode and
            // decode, but ArgumentException for a full Decode.
            Assert.Throws<ArgumentOutOfRangeException>(() => WebSensor2ConfBuilder.DecodeRemoteConf(shortBuffer));
            Assert.Throws<ArgumentOutOfRangeException>(() => new WebSensor2ConfBuilder().EncodeRemoteConf(model, shortBuffer));
            Assert.Throws<ArgumentException>(() => WebSensor2ConfBuilder.Decode(shortBuffer));
        }

        [Fact]
        public void ConfIdentRoundTripsAndRefusesBadInput()
        {
            // Surrounding spaces are trimmed, and the index is appended after ';'.
            string ident = WebSensor2ConfBuilder.CreateConfIdent(" MV2612101455AB ", 3);

            Assert.Equal("MV2612101455AB;3", ident);
            Assert.Equal("MV2612101455AB", WebSensor2ConfBuilder.ParseConfIdFromIdent(ident));
            // Blank text and text containing the ';' separator are refused.
            Assert.Throws<ArgumentException>(() => WebSensor2ConfBuilder.CreateConfIdent(" ", 1));
            Assert.Throws<ArgumentException>(() => WebSensor2ConfBuilder.CreateConfIdent("a;b", 1));
            Assert.Throws<ArgumentException>(() => WebSensor2ConfBuilder.ParseConfIdFromIdent("no-separator"));
            Assert.Throws<ArgumentException>(() => WebSensor2ConfBuilder.ParseConfIdFromIdent(""));
        }

        [Fact]
        public void TransferPackageRoundTripsConfigurationAndChannelTypes()
        {
            byte[] conf = new byte[WebS2ConfMemHelper.REMOTE_CONF_DATA_LEN];
            new WebSensor2ConfBuilder().EncodeRemoteConf(Model(), conf);
            // Eight channel entries of two bytes each, packed into 16 bytes.
            byte[][] types = Enumerable.Range(0, 8).Select(i => new[] { (byte)i, (byte)(0x40 + i) }).ToArray();

            byte[] package = WebSensor2TransferProtoBuilder.CreateData(conf, WebSensor2TransferProtoBuilder.ConvertChTypesToByteArray(types));
            WebSensor2TransferProtoBuilder.ParseData(package, out byte[] confBack, out byte[] typesBack);

            // The package is one leading byte, then the configuration, then the 16 type bytes.
            Assert.Equal(1 + WebS2ConfMemHelper.REMOTE_CONF_DATA_LEN + 16, package.Length);
            Assert.Equal(conf, confBack);
            Assert.Equal(types, WebSensor2TransferProtoBuilder.ParseChTypesBytes(typesBack));
            package[0] = 2;
            Assert.Throws<NotSupportedException>(() => WebSensor2TransferProtoBuilder.ParseData(package, out confBack, out typesBack));
            Assert.Throws<ArgumentException>(() => WebSensor2TransferProtoBuilder.ParseData(new byte[10], out confBack, out typesBack));
            Assert.Throws<ArgumentException>(() => WebSensor2TransferProtoBuilder.CreateData(new byte[10], new byte[16]));
            // An entry of one byte instead of two is refused.
            types[3] = new byte[1];
            Assert.Throws<ArgumentException>(() => WebSensor2TransferProtoBuilder.ConvertChTypesToByteArray(types));
        }

        [Fact]
        public void FirmwareVersionParsesSixNumbers()
        {
            // Six numbers in the form a-b-c.d.e.f give six bytes. fwhC is the third number and
            // swapi the sixth.
            Assert.True(WebSensor2FwVer.TryParse("1-2-3.4.5.6", out WebSensor2FwVer fw));
            Assert.Equal(new byte[] { 1, 2, 3, 4, 5, 6 }, fw.Bytes);
            Assert.Equal((3, 6), (fw.fwhC, fw.swapi));
            Assert.False(WebSensor2FwVer.TryParse("1-2-3.4.5", out fw));
            // 300 does not fit a byte, so parsing fails.
            Assert.False(WebSensor2FwVer.TryParse("1-2-300.4.5.6", out fw));
            Assert.False(WebSensor2FwVer.TryParse(" ", out fw));
            // After a failed parse the out value is null.
            Assert.Null(fw);
        }

        [Fact]
        public void DeviceDefinitionsLookUpTexts()
        {
            WebSensor2DevDefs defs = new WebSensor2DevDefs();

            // Each lookup maps a code to a text key, and Texts maps that key and a language code
            // to the text.
            Assert.Equal("Temperature", defs.Texts[defs.StatQuantities[0x03]]["EN"]);
            // Flag values 0x40, 0x01 and 0x10 combine into the single key 0x51.
            Assert.Equal("TYPE_DIGI", defs.StatTypes[0x40 | 0x01 | 0x10]);
            Assert.Equal("Taupunkt", defs.Texts[defs.CvQuantities[0x08]]["DE"]);
            Assert.Equal("Closed", defs.Texts[defs.BinDryContactTexts[1]]["EN"]);
            Assert.Equal(("Low", "High"), (defs.Texts[defs.BinVoltageContactTexts[0]]["EN"], defs.Texts[defs.BinVoltageContactTexts[1]]["EN"]));
            Assert.Equal(("Dry", "Flooded"), (defs.Texts[defs.BinFloodDetectorTexts[0]]["EN"], defs.Texts[defs.BinFloodDetectorTexts[1]]["EN"]));
        }
    }
}
