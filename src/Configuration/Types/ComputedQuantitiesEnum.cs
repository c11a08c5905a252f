namespace Melvitia.Configuration.Types
{
    /// <summary>
    /// Quantities computed from a temperature and a relative humidity.
    /// </summary>
    public enum ComputedQuantitiesEnum
    {
        /// <summary>
        /// Values are implicit from 0 in this order, so reordering changes the value each member
        /// stands for.
        /// </summary>
        AbsHumidityComputedQuantityType,
        SpecHumidityComputedQuantityType,
        MixRatioComputedQuantityType,
        SpecEnthalpyComputedQuantityType,
        HumIndexComputedQuantityType,
        DewPointComputedQuantityType,
        HeatIndexComputedQuantityType,
        WindChillComputedQuantityType,
    }
}
