/*
 * Channel describing an analog input: whether it is computed or an average, plus the quantity's
 * name, unit and number of decimals. Its DataType is always Analog.
 */
using Melvitia.Types;

namespace Melvitia.RecordCodecs
{
    public class AnalogChannel : Channel
    {
        public bool IsComputed { get; set; }
        public bool IsAverage { get; set; }

        public string QuantityName { get; set; }
        public string QuantityUnit { get; set; }
        public byte QuantityDecs { get; set; }


        public override DataTypeEnum DataType
        {
            get
            {
                return DataTypeEnum.Analog;
            }
        }
    }
}
