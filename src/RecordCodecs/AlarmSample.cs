/*
 * Base for alarm event samples: it adds an alarm action, two 16-bit alarm state words and a
 * HasAlarmStates flag kept in CommonBools mask 64. Comparing device status flags is left to each
 * device-specific subclass.
 */
using Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols.MultiloggerProtocol;
using Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols.ULoggerProtocol;

namespace Melvitia.RecordCodecs
{
    public abstract class AlarmSample : EventSample
    {
        public AlarmAction Action { get; set; }
        public string ActionText
        {
            get
            {
                return Action.ToString();
            }
        }

        public bool HasAlarmStates
        {
            get { return CommonBools[64]; }
            private set { CommonBools[64] = value; }
        }

        public ushort Alarm1States { get; set; }
        public ushort Alarm2States { get; set; }

        public AlarmSample(bool hasAlarmStates) : base(false, false)
        {
            HasAlarmStates = hasAlarmStates;
        }

        public abstract bool EqualsSystemStates(AlarmSample sample);
    }
}
