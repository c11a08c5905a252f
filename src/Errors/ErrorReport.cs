namespace Melvitia.Errors
{
    /// <summary>
    /// One problem found while decoding: what it is and where in the raw data it was found.
    /// </summary>
    public class ErrorReport
    {
        #region Constructor

        /// <summary>
        /// Creates a report of <paramref name="code"/> found at <paramref name="position"/>.
        /// </summary>
        public ErrorReport(int position, ErrorCodes code)
        {
            // Position is 0 for problems with the whole input, such as null data or a bad
            // configuration; otherwise it is the index of the entry. Both values are fixed once
            // constructed.
            Position = position;
            ErrorCode = code;
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Byte position in the raw data where the problem was found.
        /// </summary>
        public int Position { get; private set; }

        /// <summary>
        /// What was found.
        /// </summary>
        public ErrorCodes ErrorCode { get; private set; }

        #endregion
    }
}
