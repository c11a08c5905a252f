/*
 * Channel whose DataType is Event; ModemChannel overrides it to Modem.
 */
namespace Melvitia.RecordCodecs
{
    public class EventChannel : Channel
    {
        public override DataTypeEnum DataType
        {
            get
            {
                return DataTypeEnum.Event;
            }
        }
    }
}
