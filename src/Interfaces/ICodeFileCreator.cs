namespace torneTec.FlexRayMM.AbstractGenerator.Interfaces
{
    /// <summary>
    /// Makes the code files of a generator run and writes them all at once.
    /// </summary>
    public interface ICodeFileCreator
    {
        ICodeFile InstantiateCodeFile(EFileType fileType, string fileName);

        void DeleteCodeFile(ICodeFile codeFile);

        void FlushCode(bool createBackupFile);

        void FlushCode();
    }
}
