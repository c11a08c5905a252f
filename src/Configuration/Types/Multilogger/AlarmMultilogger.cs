namespace Melvitia.Configuration.Types.Multilogger
{
    /// <summary>
    /// An alarm of a Multilogger channel.
    /// </summary>
    public class AlarmMultilogger
    {
        /// <summary>
        /// True when the alarm is watched.
        /// </summary>
        public bool Enabled { get; set; }
    }
}
