/*
 * Pressure units that ULogger pressure type codes map to, though the enum ordinals differ from
 * those codes.
 */
namespace Melvitia.Configuration.Types
{
    /// <summary>
    /// Pressure unit.
    /// </summary>
    public enum PressureUnitEnum
    {
        Pa,
        hPa,
        kPa,
        mbar,
        mmHg,
        inHg,
        psi,
    }
}
