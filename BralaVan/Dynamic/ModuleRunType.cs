namespace BralaVan.Dynamic
{
    /// <summary>
    /// Members take 0, 1 and 2 in order, so reordering them changes their stored numbers.
    /// </summary>
    public enum ModuleRunType
    {
        Tick,
        Render,
        None,
        /// <summary>
        /// Tick under the name the CommandManager uses: it turns the input of the tick into
        /// commands after Input ran and before the game's code and the scenes use them.
        /// </summary>
        ARM = Tick
    }
}
