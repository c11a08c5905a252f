/*
 * Decodes a record's files with the codec chosen by the first argument and prints its devices,
 * channels, samples and error reports, one line each, to standard output. Main passes the
 * remaining arguments to Create as file paths. Create checks how many paths the chosen codec needs
 * and loads each path with Read. Describe formats each sample by its runtime type. The exit code
 * is 2 for bad usage, 1 when Decode returns false and 0 otherwise.
 */
using System;
using System.IO;
using System.Linq;
using Melvitia.Errors;
using Melvitia.RecordCodecs;
using Melvitia.RecordCodecs.Code.Codecs;
using Melvitia.RecordCodecs.Commeter;
using Melvitia.RecordCodecs.Multilogger;
using Melvitia.RecordCodecs.RSLogger;
using Melvitia.RecordCodecs.ULogger;

namespace RecordDump
{
    /// <summary>
    /// Decodes a record's raw files with the codec named on the command line and prints what it holds.
    /// </summary>
    public static class Program
    {
        private const string USAGE =
            "usage: RecordDump multilogger DATA CONFIG [DEVINFO [RECINFO]]\n" +
            "       RecordDump ulogger DATA CONFIG MAJOR.MINOR [DEVINFO]\n" +
            "       RecordDump rslogger DATA CONFIG DEVINFO [FIRMWARE]\n" +
            "       RecordDump commeter DATA CONFIG\n" +
            "       RecordDump sgx CONFIG";

        public static int Main(string[] args)
        {
            // With fewer than two arguments no codec is built; for "commeter a.bin b.cfg" the name
            // is "commeter" and the file list is ["a.bin", "b.cfg"].
            Codec codec = args.Length < 2 ? null : Create(args[0], args.Skip(1).ToArray());
            if (codec == null)
            {
                Console.Error.WriteLine(USAGE);
                return 2;
            }

            // Everything decoded is printed even when Decode returns false; the result only
            // decides the exit code below.
            bool decoded = codec.Decode();
            RecordData data = codec.RecordData;
            foreach (Device device in data.Devices)
                Console.WriteLine("device {0}: {1} '{2}' serial {3}", device.Id, device.ModelName, device.Description, device.SerialNumber);
            foreach (Channel channel in data.Channels)
                Console.WriteLine("channel {0}: {1} #{2} '{3}' {4}", channel.Id, channel.DataType, channel.PhysicalNumber, channel.Description,
                    (channel as AnalogChannel)?.QuantityUnit);
            foreach (Sample sample in data.Samples)
                Console.WriteLine("{0:yyyy-MM-dd HH:mm:ss.f} channel {1}: {2}", sample.DateTime, sample.ChannelId, Describe(sample));
            foreach (ErrorReport report in codec.ErrorReports)
                Console.WriteLine("error: {0} at {1}", report.ErrorCode, report.Position);
            return decoded ? 0 : 1;
        }

        private static byte[] Read(string[] files, int index)
        {
            // An index past the end of the list yields null, so optional trailing files reach the
            // codec constructors as null; File.ReadAllBytes throws if a given path cannot be read.
            return index < files.Length ? File.ReadAllBytes(files[index]) : null;
        }

        private static Codec Create(string name, string[] files)
        {
            // The minimum file counts are 1 for sgx, 3 for ulogger and rslogger and 2 otherwise,
            // so "ulogger d c" returns null and the usage text is printed.
            if (files.Length < (name == "sgx" ? 1 : name == "ulogger" || name == "rslogger" ? 3 : 2))
                return null;
            switch (name)
            {
                case "multilogger":
                    return new CodecMultilogger(Read(files, 0), Read(files, 1), Read(files, 2), Read(files, 3), files.Length > 2);
                case "ulogger":
                    // "4.12" becomes the bytes {4, 12}; byte.Parse throws on a part that is not a
                    // number from 0 to 255.
                    byte[] fw = files[2].Split('.').Select(byte.Parse).ToArray();
                    // For ulogger, DEVINFO sits at index 3 because index 2 holds the version, and
                    // the flag is true only when that file is given.
                    return new CodecULogger(Read(files, 0), Read(files, 1), Read(files, 3), null, files.Length > 3, fw);
                case "rslogger":
                    // The fourth entry is parsed as an integer rather than read as a file, and 0
                    // is used when it is absent; int.Parse throws on non-numeric text.
                    return new CodecRSLogger(Read(files, 0), Read(files, 1), files.Length > 3 ? int.Parse(files[3]) : 0, Read(files, 2), true);
                case "commeter":
                    return new CodecCommeter(Read(files, 0), Read(files, 1), null);
                case "sgx":
                    return new CodecSgxSensor(Read(files, 0));
                default:
                    return null;
            }
        }

        private static string Describe(Sample sample)
        {
            // Sample types without a case of their own fall through to the default, which prints
            // only their data type.
            switch (sample)
            {
                case AnalogSample analog:
                    return string.Format("{0} ({1}){2}{3}", analog.Value.Value, analog.Value.State,
                        analog.Interrupt ? " interrupt" : "", analog.Alarm1State || analog.Alarm2State ? " alarm" : "");
                case BinarySample binary:
                    return binary.State ? "on" : "off";
                case InterruptSample interrupt:
                    return string.Format("interrupted since {0:yyyy-MM-dd HH:mm:ss}: {1}", interrupt.DateTimeBefore, interrupt.CauseText);
                case ModemSampleULogger modem:
                    return string.Format("modem error {0:X8}", modem.ModemErrorCode);
                case AlarmSample alarm:
                    // Both alarm state values are printed as four-digit uppercase hexadecimal.
                    return string.Format("{0} alarms {1:X4}/{2:X4}", alarm.ActionText, alarm.Alarm1States, alarm.Alarm2States);
                default:
                    return sample.DataType.ToString();
            }
        }
    }
}
