/*
 * Event channel whose DataType is reported as Modem instead of Event.
 */
namespace Melvitia.RecordCodecs
{
    public class ModemChannel : EventChannel
    {
        public override DataTypeEnum DataType
        {
            get
            {
                return DataTypeEnum.Modem;
            }
        }
    }
}
