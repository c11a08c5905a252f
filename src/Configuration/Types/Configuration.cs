namespace Melvitia.Configuration.Types
{
    /// <summary>
    /// Base of the device configurations a record is decoded with.
    /// </summary>
    public abstract class Configuration
    {
    }
}
