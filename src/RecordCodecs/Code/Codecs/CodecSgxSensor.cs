/*
 * Codec with no channels and a zero config size whose Decode always returns false, adding one
 * error report whenever the base Decode step succeeds.
 */
using Melvitia.Errors;
using Melvitia.Types;

namespace Melvitia.RecordCodecs.Code.Codecs
{
    public class CodecSgxSensor : Codec
    {
        protected override int GetMaxChannelCount { get { return 0; } }

        protected override int RawConfigSize { get { return 0; } }

        public CodecSgxSensor(byte[] rawConfig)
            : base(null, rawConfig, null)
        {
        }

        public override bool Decode()
        {
            if (!base.Decode())
                return false;
            
            ErrorReports.Add(new ErrorReport(0, ErrorCodes.REPORT_ERROR_NOT_YET_IMPLEMENTED));
            return false;
        }

    }
}
