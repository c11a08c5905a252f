namespace Melvitia.Configuration.Types
{
    /// <summary>
    /// Record interval, as a code of the standard intervals.
    /// </summary>
    public class RecordInterval
    {
        #region Private declarations

        /// <summary>
        /// Seconds of each standard interval code.
        /// </summary>
        private static readonly int[] SECONDS = new int[] { 1, 2, 5, 10, 15, 30, 60, 2 * 60, 5 * 60, 10 * 60, 15 * 60, 30 * 60, 60 * 60, 2 * 60 * 60, 3 * 60 * 60, 4 * 60 * 60, 6 * 60 * 60, 8 * 60 * 60, 12 * 60 * 60, 24 * 60 * 60 };

        private readonly byte code;
        private readonly int? customSeconds;

        #endregion

        #region Constructor

        /// <summary>
        /// Creates the interval of <paramref name="code"/>; a code past the standard ones is
        /// <paramref name="customSeconds"/> long (0 when null).
        /// </summary>
        public RecordInterval(byte code, int? customSeconds)
        {
            this.code = code;
            this.customSeconds = customSeconds;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Length of the interval in seconds.
        /// </summary>
        public int ToSeconds()
        {
            // Codes 0-19 index SECONDS, for example code 8 is 300 s and code 19 is 86400 s. Higher
            // codes use customSeconds, and adding an entry moves where custom codes start.
            if (code < SECONDS.Length)
                return SECONDS[code];
            // A custom code without seconds gives 0.
            return customSeconds ?? 0;
        }

        #endregion
    }
}
