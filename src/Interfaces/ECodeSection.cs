namespace torneTec.FlexRayMM.AbstractGenerator.Interfaces
{
    /// <summary>
    /// The sections of a code file.
    /// </summary>
    public enum ECodeSection
    {
        StartFileBlock,
        InclBlock,
        ConstBlock,
        DeclBlock,
        ExecBlock,
        ProcSelectionBlock,
        ScheduleBlock,
        EndFileBlock,
    }
}
