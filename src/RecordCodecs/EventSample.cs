/*
 * Sample for event records such as alarms and interrupts; its DataType is Event unless a subclass
 * overrides it.
 */
namespace Melvitia.RecordCodecs
{
    public class EventSample : Sample
    {
        public override DataTypeEnum DataType
        {
            get
            {
                return DataTypeEnum.Event;
            }
        }

        public EventSample(bool hasAlarms, bool hasFluctuation) : base(hasAlarms, hasFluctuation)
        {

        }
    }
}
