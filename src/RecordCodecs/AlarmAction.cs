/*
 * Defines a closed set of alarm action values as single shared objects, each holding a sequential
 * integer code and a localized display text. The static constructor numbers the instances from 0
 * in declaration order, then fills AllAlarmActions and TEXTS so that each array index equals an
 * instance's code. FromInt, ToInt and ToString are all lookups by that code.
 */
namespace Melvitia.RecordCodecs
{
    public class AlarmAction
    {
        /// <summary>
        /// Display texts indexed by code; None and ModemSendingError are given an empty text.
        /// </summary>
        private static readonly string[] TEXTS;

        public static readonly AlarmAction Unknown;
        public static readonly AlarmAction None;
        public static readonly AlarmAction RecOn;
        public static readonly AlarmAction MuteFromDevice;
        public static readonly AlarmAction MuteFromComputer;
        public static readonly AlarmAction RecOffFromDevice;
        public static readonly AlarmAction RecOffFromComputer;
        public static readonly AlarmAction RecOffFromFirmware;
        public static readonly AlarmAction ModemSendingError;
        /// <summary>
        /// Lookup table in which AllAlarmActions[i].ToInt() equals i; its length of 9 bounds
        /// FromInt.
        /// </summary>
        public static readonly AlarmAction[] AllAlarmActions;


        private int intValue;


        static AlarmAction()
        {
            // num is incremented after each construction, so Unknown gets 0, None 1, RecOn 2 and
            // so on up to ModemSendingError 8, leaving num at 9 for the array sizes.
            int num = 0;
            Unknown = new AlarmAction(num++);
            None = new AlarmAction(num++);
            RecOn = new AlarmAction(num++);
            MuteFromDevice = new AlarmAction(num++);
            MuteFromComputer = new AlarmAction(num++);
            RecOffFromDevice = new AlarmAction(num++);
            RecOffFromComputer = new AlarmAction(num++);
            RecOffFromFirmware = new AlarmAction(num++);
            ModemSendingError = new AlarmAction(num++);

            AllAlarmActions = new AlarmAction[num];
            AllAlarmActions[Unknown.ToInt()] = Unknown;
            AllAlarmActions[None.ToInt()] = None;
            AllAlarmActions[RecOn.ToInt()] = RecOn;
            AllAlarmActions[MuteFromDevice.ToInt()] = MuteFromDevice;
            AllAlarmActions[MuteFromComputer.ToInt()] = MuteFromComputer;
            AllAlarmActions[RecOffFromDevice.ToInt()] = RecOffFromDevice;
            AllAlarmActions[RecOffFromComputer.ToInt()] = RecOffFromComputer;
            AllAlarmActions[RecOffFromFirmware.ToInt()] = RecOffFromFirmware;
            AllAlarmActions[ModemSendingError.ToInt()] = ModemSendingError;


            TEXTS = new string[num];
            TEXTS[Unknown.ToInt()] = Resources.StrLocal.FixAlarmActionUnknown;
            TEXTS[None.ToInt()] = string.Empty;
            TEXTS[RecOn.ToInt()] = Resources.StrLocal.FixAlarmActionRecOn;
            TEXTS[MuteFromDevice.ToInt()] = Resources.StrLocal.FixAlarmActionMuteKeyb;
            TEXTS[MuteFromComputer.ToInt()] = Resources.StrLocal.FixAlarmActionMutePC;
            TEXTS[RecOffFromDevice.ToInt()] = Resources.StrLocal.FixAlarmActionRecOffKeyb;
            TEXTS[RecOffFromComputer.ToInt()] = Resources.StrLocal.FixAlarmActionRecOffPC;
            TEXTS[RecOffFromFirmware.ToInt()] = Resources.StrLocal.FixAlarmActionRecOffFirm;
            TEXTS[ModemSendingError.ToInt()] = string.Empty;
        }


        /// <summary>
        /// Private, so the static fields are the only instances and equal codes mean the same
        /// object, which lets callers compare values by reference.
        /// </summary>
        private AlarmAction(int intValue)
        {
            this.intValue = intValue;
        }


        /// <summary>
        /// Codes outside 0..8 map to Unknown instead of throwing: FromInt(9) and FromInt(-1) both
        /// return Unknown, while FromInt(2) returns RecOn.
        /// </summary>
        public static AlarmAction FromInt(int value)
        {
            if (value >= 0 && value < AllAlarmActions.Length)
                return AllAlarmActions[value];
            return Unknown;
        }
        
        public int ToInt()
        {
            return intValue;
        }
        
        public override string ToString()
        {
            return TEXTS[intValue];
        }
    }
}
