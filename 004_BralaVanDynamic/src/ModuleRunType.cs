namespace BralaVan.Dynamic
{
    /// <summary>
    /// Members take 0, 1 and 2 in order, so reordering them changes their stored numbers.
    /// </summary>
    public enum ModuleRunType
    {
        Tick,
        Render,
        None
    }
}
