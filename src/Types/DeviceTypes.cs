using System.Collections.Generic;

namespace Melvitia.Types
{
    /// <summary>
    /// Model names of the device type codes that RS loggers and Commeters store in their configuration.
    /// </summary>
    public class DeviceTypes
    {
        #region Private declarations

        /// <summary>
        /// Known device type codes and their model names.
        /// </summary>
        private static readonly Dictionary<ushort, string> NAMES = new Dictionary<ushort, string>
        {
            { 0x0001, "RS logger T" },
            { 0x0002, "RS logger TT" },
            { 0x0003, "RS logger TH" },
            { 0x0004, "RS logger THP" },
            { 0x0005, "RS logger B" },
            { 0x0011, "Commeter T" },
            { 0x0012, "Commeter TT" },
            { 0x0013, "Commeter TP" },
            { 0x0014, "Commeter TL" },
        };

        #endregion

        #region Public methods

        /// <summary>
        /// Returns the model name of <paramref name="deviceType"/>, or a text that says the type is unknown.
        /// </summary>
        public string GetName(ushort deviceType)
        {
            string name;
            // The table is static and only read, so every instance shares it.
            if (NAMES.TryGetValue(deviceType, out name))
                return name;
            // An unknown code gives text rather than null or an exception; X4 pads to four hex
            // digits, so 0x999 gives "Unknown device type 0x0999".
            return string.Format("Unknown device type 0x{0:X4}", deviceType);
        }

        #endregion
    }
}
