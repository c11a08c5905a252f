/*
 * Event sample describing a recording interruption: its cause and the times on either side of it,
 * where DateTimeAfter is another name for the inherited DateTime. The constructor sets
 * HasFluctuation and leaves HasAlarms false.
 */
using System;

namespace Melvitia.RecordCodecs
{
    public class InterruptSample : EventSample
    {
        public InterruptCause Cause { get; set; }
        public string CauseText
        {
            get
            {
                return Cause.ToString();
            }
        }

        public DateTime DateTimeBefore { get; set; }
        public DateTime DateTimeAfter
        {
            get
            {
                return DateTime;
            }
            set
            {
                DateTime = value;
            }
        }

        public InterruptSample() : base(false, true)
        {

        }
    }
}
