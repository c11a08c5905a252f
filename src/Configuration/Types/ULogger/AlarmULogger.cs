namespace Melvitia.Configuration.Types.ULogger
{
    /// <summary>
    /// An alarm of a ULogger channel.
    /// </summary>
    public class AlarmULogger
    {
        /// <summary>
        /// True when the alarm is watched.
        /// </summary>
        public bool Enabled { get; set; }
    }
}
