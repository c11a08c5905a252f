/*
 * Base for record decoders: it holds the raw data, configuration and record information bytes, a
 * RecordData result, and the error reports produced while decoding. A derived codec supplies the
 * channel count and configuration size and may replace CreateRecordData. Decode here only resets
 * the result and the errors, and the helpers check for configuration errors and format the errors
 * as text.
 */
using Melvitia.Errors;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Melvitia.RecordCodecs
{
    public abstract class Codec
    {
        /// <summary>
        /// Time pair kept for each channel number from 1 to GetMaxChannelCount; every pair starts
        /// at DateTime.MinValue.
        /// </summary>
        protected class LastAddedSampleTime
        {
            public DateTime RealTime { get; set; }
            public DateTime ValidTime { get; set; }
        }

        protected byte[] rawData;
        protected byte[] rawConfig;
        protected byte[] rawRecordInformation;

        protected int rawDataIndex;
        protected int rawDataTail;
        protected bool lastRecordTerminated;

        protected List<int> pageIndexes;
        protected Dictionary<int, LastAddedSampleTime> lastAddedSampleTimes;

        protected abstract int GetMaxChannelCount { get; }
        protected abstract int RawConfigSize { get; }


        public RecordData RecordData { get; private set; }
        public List<ErrorReport> ErrorReports { get; private set; }

        /// <summary>
        /// Konstruktor volán pouze z kodeku třídy (setví Decode()) kvůli předefinici CreateRecordData()
        /// </summary>
        private Codec()
        {
            rawConfig = new byte[0];
            rawData = new byte[0];
            rawRecordInformation = new byte[0];

            pageIndexes = new List<int>();
            lastAddedSampleTimes = new Dictionary<int, LastAddedSampleTime>();

            // CreateRecordData and GetMaxChannelCount are virtual and run here, before any derived
            // constructor body, so overrides must not rely on fields set by a derived constructor.
            RecordData = CreateRecordData();
            ErrorReports = new List<ErrorReport>();

            for (int i = 1; i <= GetMaxChannelCount; i++)
                lastAddedSampleTimes.Add(i, new LastAddedSampleTime()
                {
                    RealTime = DateTime.MinValue,
                    ValidTime = DateTime.MinValue
                });
        }

        public Codec(byte[] rawData, byte[] rawConfig, byte[] rawRecInfo)
            : this()
        {
            this.rawData = rawData;
            // rawConfig is copied with ToArray, while rawData and rawRecInfo keep the caller's
            // arrays.
            this.rawConfig = rawConfig.ToArray();
            rawRecordInformation = rawRecInfo;
        }

        /// <summary>
        /// Each pass clears the lowest set bit, so the loop runs once per set bit: 11 (binary 1011)
        /// goes 1011, 1010, 1000, 0 and returns 3.
        /// </summary>
        protected static int CountBits(ushort value)
        {
            int count = 0;
            while (value != 0)
            {
                count++;
                value = (ushort)(value & (value - 1));
            }
            return count;
        }

        public virtual bool Decode()
        {
            ErrorReports.Clear();
            RecordData.Clear();
            return true;
        }

        /// <summary>
        /// Returns false as soon as one report carries any of the six configuration error codes;
        /// with no reports, or only other codes, it returns true.
        /// </summary>
        public bool ConfigurationExists()
        {
            foreach (ErrorReport item in ErrorReports)
            {
                switch (item.ErrorCode)
                {
                    case ErrorCodes.ConfigAlarmStartIndexAfterEnd:
                    case ErrorCodes.ConfigAlarmStartIndexBeforeStart:
                    case ErrorCodes.ConfigChannelAlarmAndAverageSameTime:
                    case ErrorCodes.ConfigChannelCntMismatch:
                    case ErrorCodes.ConfigQuantByteLength:
                    case ErrorCodes.ConfigInvalidLength:
                        return false;
                }
            }
            
            return true;
        }

        public string ErrorReportsToString()
        {
            string reportText = "";

            foreach (ErrorReport item in ErrorReports)
            {
                reportText += string.Format(Resources.StrLocal.FmtRecordCodecsErrorCodeToString, item.ErrorCode, item.Position);
            }

            // With no reports the result is an empty string; otherwise the last two characters of
            // the joined text are dropped.
            if (reportText.Length > 2)
                return reportText.Substring(0, reportText.Length - 2);

            return reportText;
        }


        protected virtual RecordData CreateRecordData()
        {
            return new RecordData();
        }
    }
}
