/*
 * Binary sample whose State is stored in CommonBools mask 64, the first bit above those Sample
 * uses (1 to 32). Its DataType is always Binary.
 */
namespace Melvitia.RecordCodecs
{
    public class BinarySample : Sample
    {
        public bool State
        {
            get { return CommonBools[64]; }
            set { CommonBools[64] = value; }
        }

        public override DataTypeEnum DataType
        {
            get
            {
                return DataTypeEnum.Binary;
            }
        }

        public BinarySample(bool hasAlarms, bool hasFluctuation) : base(hasAlarms, hasFluctuation)
        {

        }
    }
}
