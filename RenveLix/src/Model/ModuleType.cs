namespace RenveLix.Model
{
    /// <summary>
    /// The level of a node in a station: coupler, module or submodule.
    /// </summary>
    public enum ModuleType
    {
        Commboard,
        Module,
        Submodule,
    }
}
