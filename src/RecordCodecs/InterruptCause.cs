/*
 * Defines a closed set of recording interrupt causes as single shared objects, each with a
 * sequential integer code and a localized text. The static constructor numbers the instances in
 * declaration order, then builds AllInterruptCauses and TEXTS indexed by that code. FromInt, ToInt
 * and ToString are therefore plain array lookups. Unlike AlarmAction, Unknown is declared last
 * here and so has the highest code.
 */
namespace Melvitia.RecordCodecs
{
    public class InterruptCause
    {
        /// <summary>
        /// One localized text per code; all twelve come from resources.
        /// </summary>
        private static readonly string[] TEXTS;

        public static readonly InterruptCause Binary;
        public static readonly InterruptCause ConfigChange;
        public static readonly InterruptCause TurnOffByMagnet;
        public static readonly InterruptCause TurnOffBySignal;
        public static readonly InterruptCause Communication;
        public static readonly InterruptCause LowBattery;
        public static readonly InterruptCause DeviceTurnOff;
        public static readonly InterruptCause CounterOverflow;
        public static readonly InterruptCause EndOfAlarmState;
        public static readonly InterruptCause MemoryFull;
        public static readonly InterruptCause StopFromKeyboard;
        public static readonly InterruptCause Unknown;
        /// <summary>
        /// AllInterruptCauses[i].ToInt() equals i for every entry; its length of 12 bounds FromInt.
        /// </summary>
        public static readonly InterruptCause[] AllInterruptCauses;


        private int intValue;


        static InterruptCause()
        {
            // Codes follow declaration order: Binary 0, ConfigChange 1, TurnOffByMagnet 2, and so
            // on through StopFromKeyboard 10 and Unknown 11, leaving num at 12. Inserting a cause
            // in the middle would shift every later code and change how stored integers decode.
            int num = 0;
            Binary = new InterruptCause(num++);
            ConfigChange = new InterruptCause(num++);
            TurnOffByMagnet = new InterruptCause(num++);
            TurnOffBySignal = new InterruptCause(num++);
            Communication = new InterruptCause(num++);
            LowBattery = new InterruptCause(num++);
            DeviceTurnOff = new InterruptCause(num++);
            CounterOverflow = new InterruptCause(num++);
            EndOfAlarmState = new InterruptCause(num++);
            MemoryFull = new InterruptCause(num++);
            StopFromKeyboard = new InterruptCause(num++);
            Unknown = new InterruptCause(num++);

            AllInterruptCauses = new InterruptCause[num];
            AllInterruptCauses[Binary.ToInt()] = Binary;
            AllInterruptCauses[ConfigChange.ToInt()] = ConfigChange;
            AllInterruptCauses[TurnOffByMagnet.ToInt()] = TurnOffByMagnet;
            AllInterruptCauses[TurnOffBySignal.ToInt()] = TurnOffBySignal;
            AllInterruptCauses[Communication.ToInt()] = Communication;
            AllInterruptCauses[LowBattery.ToInt()] = LowBattery;
            AllInterruptCauses[DeviceTurnOff.ToInt()] = DeviceTurnOff;
            AllInterruptCauses[CounterOverflow.ToInt()] = CounterOverflow;
            AllInterruptCauses[EndOfAlarmState.ToInt()] = EndOfAlarmState;
            AllInterruptCauses[MemoryFull.ToInt()] = MemoryFull;
            AllInterruptCauses[StopFromKeyboard.ToInt()] = StopFromKeyboard;
            AllInterruptCauses[Unknown.ToInt()] = Unknown;

            TEXTS = new string[num];
            TEXTS[Binary.ToInt()] = Resources.StrLocal.FixInterruptCauseBinary;
            TEXTS[ConfigChange.ToInt()] = Resources.StrLocal.FixInterruptCauseConfiguration;
            TEXTS[TurnOffByMagnet.ToInt()] = Resources.StrLocal.FixInterruptCauseMagnet;
            TEXTS[TurnOffBySignal.ToInt()] = Resources.StrLocal.FixInterruptCauseExternalSignal;
            TEXTS[Communication.ToInt()] = Resources.StrLocal.FixInterruptCauseCommunication;
            TEXTS[LowBattery.ToInt()] = Resources.StrLocal.FixInterruptCauseLowBattery;
            TEXTS[DeviceTurnOff.ToInt()] = Resources.StrLocal.FixInterruptCauseDeviceTurnOff;
            TEXTS[CounterOverflow.ToInt()] = Resources.StrLocal.FixInterruptCauseCounterOverflow;
            TEXTS[EndOfAlarmState.ToInt()] = Resources.StrLocal.FixInterruptCauseAlarmEnd;
            TEXTS[MemoryFull.ToInt()] = Resources.StrLocal.FixInterruptCauseFullMemory;
            TEXTS[StopFromKeyboard.ToInt()] = Resources.StrLocal.FixInterruptCauseStopKeyb;
            TEXTS[Unknown.ToInt()] = Resources.StrLocal.FixInterruptCauseUnknown;
        }


        /// <summary>
        /// Private, so each cause exists once and instances can be compared by reference.
        /// </summary>
        private InterruptCause(int intValue)
        {
            this.intValue = intValue;
        }


        /// <summary>
        /// Codes outside 0..11 fall back to Unknown: FromInt(12) and FromInt(-3) both return the
        /// same instance as FromInt(11).
        /// </summary>
        public static InterruptCause FromInt(int value)
        {
            if (value >= 0 && value < AllInterruptCauses.Length)
                return AllInterruptCauses[value];
            return Unknown;
        }

        public int ToInt()
        {
            return intValue;
        }

        /// <summary>
        /// Indexes TEXTS directly; intValue is always in range because only the static constructor
        /// creates instances.
        /// </summary>
        public override string ToString()
        {
            return TEXTS[intValue];
        }
    }
}
