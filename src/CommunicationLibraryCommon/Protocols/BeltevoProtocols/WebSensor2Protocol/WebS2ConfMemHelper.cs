using System.Collections.Generic;

namespace Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols.WebSensor2Protocol
{
    /// <summary>
    /// Map of the WebSensor-2 configuration memory image, in 256-byte pages: general 0x000 (1 page), network 0x100
    /// (2), channels 0x300 (8, one a channel), communication 0xB00 (4), factory 0xF00 (1), calibration 0x1000 (1).
    /// The user settings (WEBS2_VALUES) come first: a remote configuration is those first 0xF00 bytes. The last two
    /// bytes of each user-settings page hold its CRC16.
    /// </summary>
    public static class WebS2ConfMemHelper
    {
        #region Constants

        /// <summary>
        /// Size of a page.
        /// </summary>
        public const int PAGE_LEN = 0x100;

        /// <summary>
        /// Size of the whole memory image.
        /// </summary>
        public const int SW_CONF_MEM_ADDRESS_LEN = 0x1100;

        /// <summary>
        /// Size of a remote configuration: the user-settings pages.
        /// </summary>
        public const int REMOTE_CONF_DATA_LEN = 0xF00;

        #endregion

        #region Private declarations

        /// <summary>
        /// Start and page count of each section, in the order of <see cref="WebS2ConfSection"/>.
        /// </summary>
        private static readonly (int Start, int Pages)[] SECTIONS = new (int, int)[]
        {
            (0xF00, 1), (0x1000, 1), (0x000, 1), (0x100, 2), (0x300, 8), (0xB00, 4), (0x000, 15)
        };

        #endregion

        #region Public methods

        /// <summary>
        /// Address in the memory image of <paramref name="sectionAddress"/> of <paramref name="section"/>.
        /// </summary>
        public static int GetSwAddr(WebS2ConfSection section, int sectionAddress)
        {
            // There is no range check, so sectionAddress may run past the section start. For
            // example, WEBS2_LAN with 0x1B0 gives 0x2B0, which is in the second network page. An
            // undefined section value throws IndexOutOfRangeException.
            return SECTIONS[(int)section].Start + sectionAddress;
        }

        /// <summary>
        /// Addresses of the pages of <paramref name="section"/>.
        /// </summary>
        public static IEnumerable<int> GetPageSwAddresses(WebS2ConfSection section)
        {
            (int start, int pages) = SECTIONS[(int)section];
            // WEBS2_VALUES yields the 15 pages 0x000, 0x100, ... 0xE00, which make up the whole
            // remote configuration.
            for (int i = 0; i < pages; i++)
                yield return start + i * PAGE_LEN;
        }

        #endregion
    }
}
