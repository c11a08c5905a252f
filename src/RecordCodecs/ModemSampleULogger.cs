/*
 * Modem status record for the uLogger that packs two status bytes and the message failure flags
 * into bits 19 to 31 of CommonBools. Because the status bytes share bits with the named flags,
 * writing a status byte rewrites those flags, and setting a flag changes the status byte.
 * ModemErrorCode joins both status bytes with ModemState and ModemIndex into one value.
 */
using System.Collections.Specialized;
using Melvitia.Types;

namespace Melvitia.RecordCodecs
{
    public class ModemSampleULogger : AlarmSampleULogger
    {
        private const int POS_STATUS_H = 19;
        private const int POS_STATUS_L = 27;

        public byte ModemState { get; set; }
        public byte ModemIndex { get; set; }
        /// <summary>
        /// Occupies bits 19 to 26 (mask 0x07F80000); its low seven bits are the flags from
        /// MessageBufferOverrun (0x00080000) to SendingAlarmSMSFailed (0x02000000). Each write
        /// rebuilds CommonBools and keeps every bit outside the mask.
        /// </summary>
        public byte ModemStatusH
        {
            get { return (byte)(CommonBools.Data >> POS_STATUS_H); }
            set
            {
                int data = (CommonBools.Data & ~0x07F80000 | (value << POS_STATUS_H));
                CommonBools = new BitVector32(data);
            }
        }
        /// <summary>
        /// Only five bits of ModemStatusL fit in the vector (bits 27 to 31), so this field keeps
        /// the full byte and preserves its top three bits.
        /// </summary>
        private byte modemStatusL;
        public byte ModemStatusL
        {
            // Setting 0xA3 stores 0xA3 here and puts its low bits 00011 into bits 27 and 28,
            // making NotSentToRecipient0 and NotSentToRecipient1 true. Reading then gives 0xA0
            // from the field ORed with 0x03 from the vector, which is 0xA3 again.
            get { return (byte)(modemStatusL & ~0x1F | (int)((uint)CommonBools.Data >> POS_STATUS_L)); }
            set
            {
                modemStatusL = value;
                int data = (CommonBools.Data & 0x07FFFFFF | (value << POS_STATUS_L));
                CommonBools = new BitVector32(data);
            }
        }
        public uint ModemErrorCode
        {
            // With ModemStatusH 0x01, ModemStatusL 0xA3, ModemState 0x02 and ModemIndex 0x05, the
            // result is 0x01A30205.
            get { return (uint)(ModemStatusH << 24 | ModemStatusL << 16 | ModemState << 8 | ModemIndex); }
        }

        public bool SendingAlarmSMSFailed
        {
            get { return CommonBools[0x02000000]; }
            set { CommonBools[0x02000000] = value; }
        }

        public bool SendingOtherSMSFailed
        {
            get { return CommonBools[0x01000000]; }
            set { CommonBools[0x01000000] = value; }
        }

        public bool SendingAlarmEMailFailed
        {
            get { return CommonBools[0x00800000]; }
            set { CommonBools[0x00800000] = value; }
        }

        public bool SendingOtherEMailFailed
        {
            get { return CommonBools[0x00400000]; }
            set { CommonBools[0x00400000] = value; }
        }

        public bool SendingDataJSONFailed
        {
            get { return CommonBools[0x00200000]; }
            set { CommonBools[0x00200000] = value; }
        }

        public bool MessageLimitExceeded
        {
            get { return CommonBools[0x00100000]; }
            set { CommonBools[0x00100000] = value; }
        }

        public bool MessageBufferOverrun
        {
            get { return CommonBools[0x00080000]; }
            set { CommonBools[0x00080000] = value; }
        }

        public bool NotSentToRecipient3
        {
            get { return CommonBools[0x40000000]; }
            set { CommonBools[0x40000000] = value; }
        }

        public bool NotSentToRecipient2
        {
            get { return CommonBools[0x20000000]; }
            set { CommonBools[0x20000000] = value; }
        }

        public bool NotSentToRecipient1
        {
            get { return CommonBools[0x10000000]; }
            set { CommonBools[0x10000000] = value; }
        }

        public bool NotSentToRecipient0
        {
            get { return CommonBools[0x08000000]; }
            set { CommonBools[0x08000000] = value; }
        }

        public override DataTypeEnum DataType
        {
            get { return DataTypeEnum.Modem; }
        }

        public ModemSampleULogger() : base(false)
        {
        }
    }
}
