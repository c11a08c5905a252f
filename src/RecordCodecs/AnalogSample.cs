/*
 * Sample holding one analog reading as a FloatAndStateCommon. DataType is fixed to Analog, and the
 * alarm and fluctuation capability flags are passed through to Sample.
 */
using Melvitia.Types;
using Melvitia.Utils;

namespace Melvitia.RecordCodecs
{
    public class AnalogSample : Sample
    {
        public FloatAndStateCommon Value { get; set; }

        public override DataTypeEnum DataType
        {
            get
            {
                return DataTypeEnum.Analog;
            }
        }

        public AnalogSample(bool hasAlarms, bool hasFluctuation) : base(hasAlarms, hasFluctuation)
        {

        }
    }
}
