namespace torneTec.FlexRayMM.AbstractGenerator.Interfaces
{
    /// <summary>
    /// Kinds of generated files; only schedule files have a schedule block.
    /// </summary>
    public enum EFileType
    {
        CSource,
        CHeader,
        CSchedule,
    }
}
