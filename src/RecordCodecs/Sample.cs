/*
 * Base of all samples: a channel id, a time stamp and a BitVector32 of shared flags, which
 * subclasses may extend from mask 64 upward. The low bits hold the capability flags HasAlarms (1)
 * and HasFluctuation (2), which only the constructor sets, followed by the alarm states (4, 8),
 * Fluctuation (16) and Interrupt (32).
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using Melvitia.Types;

namespace Melvitia.RecordCodecs
{
    public abstract class Sample
    {
        public abstract DataTypeEnum DataType { get; }

        public int ChannelId { get; set; }

        public DateTime DateTime { get; set; }

        protected BitVector32 CommonBools;

        public bool HasAlarms
        {
            get { return CommonBools[1]; }
            private set { CommonBools[1] = value; }
        }

        public bool HasFluctuation
        {
            get { return CommonBools[2]; }
            private set { CommonBools[2] = value; }
        }

        public bool Alarm1State
        {
            get { return CommonBools[4]; }
            set { CommonBools[4] = value; }
        }

        public bool Alarm2State
        {
            get { return CommonBools[8]; }
            set { CommonBools[8] = value; }
        }

        /// <summary>
        /// AlarmLoState and AlarmHiState use the same masks as Alarm1State and Alarm2State, so each
        /// pair reads and writes one bit.
        /// </summary>
        public bool AlarmLoState
        {
            get { return CommonBools[4]; }
            set { CommonBools[4] = value; }
        }

        public bool AlarmHiState
        {
            get { return CommonBools[8]; }
            set { CommonBools[8] = value; }
        }

        public bool Fluctuation
        {
            get { return CommonBools[16]; }
            set { CommonBools[16] = value; }
        }

        public bool Interrupt
        {
            get { return CommonBools[32]; }
            set { CommonBools[32] = value; }
        }

        public Sample(bool hasAlarms, bool hasFluctuation)
        {
            CommonBools = new BitVector32(0);
            HasAlarms = hasAlarms;
            HasFluctuation = hasFluctuation;
        }


        /// <summary>
        /// Returns the first channel whose Id equals ChannelId, or null when there is none.
        /// </summary>
        public Channel FindChannel(List<Channel> channels)
        {
            return channels.Find(x => x.Id == ChannelId);
        }
    }
}
