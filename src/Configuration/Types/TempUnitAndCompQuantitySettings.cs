using System.Collections.Generic;

namespace Melvitia.Configuration.Types
{
    /// <summary>
    /// The temperature unit and the computed quantities a record is decoded with.
    /// </summary>
    public class TempUnitAndCompQuantitySettings
    {
        /// <summary>
        /// Unit of temperature values.
        /// </summary>
        public TemperatureUnitEnum TemperatureUnit { get; set; }

        /// <summary>
        /// Quantities to compute.
        /// </summary>
        public List<ComputedQuantitiesEnum> ComputedQuantities { get; set; } = new List<ComputedQuantitiesEnum>();
    }
}
