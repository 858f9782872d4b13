namespace torneTec.FlexRayMM.AbstractGenerator.Interfaces
{
    /// <summary>
    /// Adds a line to a code section, indented by two spaces per level.
    /// </summary>
    public delegate void AddCodeLine(string codeLine, int indentation);
}
