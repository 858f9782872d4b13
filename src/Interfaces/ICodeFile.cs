/*
 * Declares how a generator fills one generated file, section by section: appending or inserting
 * lines, taking a line appender bound to a section, and counting a section's lines.
 */
using System.Collections.Generic;

namespace torneTec.FlexRayMM.AbstractGenerator.Interfaces
{
    /// <summary>
    /// A generated file, filled section by section.
    /// </summary>
    public interface ICodeFile
    {
        void InsertCodeLine(ECodeSection codeSection, int lineNr, string codeLine);

        void AddCodeLine(ECodeSection codeSection, string codeLine);

        void AddCodeLines(ECodeSection codeSection, IList<string> codeLines);

        AddCodeLine GetAddCodeLine(ECodeSection codeSection);

        int GetNumberOfSectionLines(ECodeSection codeSection);

        string FileName { get; }

        EFileType FileType { get; }
    }
}
