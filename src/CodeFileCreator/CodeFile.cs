/*
 * Collects the text of one generated output file in named sections and writes them to disk in a
 * fixed order. The constructor creates every section up front, keyed by the section enum's name,
 * and adds a schedule section only for CSchedule files. Generators fill sections in any order
 * through the add and insert methods or through a delegate from GetAddCodeLine, because only
 * FlushCode decides where each section lands in the file. FlushCode creates the directory,
 * optionally copies the old file to a backup, and then overwrites the file with each section in
 * turn.
 */
using System;
using System.Collections.Generic;
using System.IO;
using torneTec.FlexRayMM.AbstractGenerator.Interfaces;
using torneTec.FlexRayMM.MessageManager.Interfaces;

namespace torneTec.FlexRayMM.AbstractGenerator.CodeFileCreator
{
    internal class CodeFile : ICodeFile
    {
        /// <summary>
        /// Keyed by ECodeSection.ToString(), so each enum value maps to at most one section;
        /// Dictionary.Add would throw on a repeated key.
        /// </summary>
        private IDictionary<string, CodeSection> m_FileSections;
        private string m_FileName;
        private string m_FullFilePath;
        private EFileType m_FileType;
        private SendMessage m_SendMessage;

        public CodeFile(EFileType fileType, String fileName, SendMessage sendMessage)
        {
            m_FileType = fileType;
            // The path is kept as given, relative or absolute; FlushCode writes to it, while
            // FileName exposes only its last part.
            m_FullFilePath = fileName;

            m_FileName = Path.GetFileName(fileName);
            m_SendMessage = sendMessage;

            m_FileSections = new Dictionary<string, CodeSection>();
            // Creation order here does not set the output order; FlushCode names the sections in
            // its own sequence.
            CodeSection cs = new CodeSection(ECodeSection.StartFileBlock, m_SendMessage);
            m_FileSections.Add(cs.GetSectionType().ToString(), cs);
            cs = new CodeSection(ECodeSection.ConstBlock, m_SendMessage);
            m_FileSections.Add(cs.GetSectionType().ToString(), cs);
            cs = new CodeSection(ECodeSection.ProcSelectionBlock, m_SendMessage);
            m_FileSections.Add(cs.GetSectionType().ToString(), cs);
            cs = new CodeSection(ECodeSection.InclBlock, m_SendMessage);
            m_FileSections.Add(cs.GetSectionType().ToString(), cs);
            cs = new CodeSection(ECodeSection.DeclBlock, m_SendMessage);
            m_FileSections.Add(cs.GetSectionType().ToString(), cs);
            cs = new CodeSection(ECodeSection.ExecBlock, m_SendMessage);
            m_FileSections.Add(cs.GetSectionType().ToString(), cs);
            cs = new CodeSection(ECodeSection.EndFileBlock, m_SendMessage);
            m_FileSections.Add(cs.GetSectionType().ToString(), cs);
            // there is another section--this apears only within the schedule files.
            if (m_FileType.Equals(EFileType.CSchedule))
            {
                cs = new CodeSection(ECodeSection.ScheduleBlock, m_SendMessage);
                m_FileSections.Add(cs.GetSectionType().ToString(), cs);
            }
        }

        public void InsertCodeLine(ECodeSection codeSection, int lineNr, string codeLine)
        {
            CodeSection cs;
            // A section missing from the dictionary, such as ScheduleBlock in a file that is not
            // CSchedule, throws ArgumentException before anything is stored.
            if (!m_FileSections.TryGetValue(codeSection.ToString(), out cs))
                throw new ArgumentException();
            // A lineNr at or past the section's end appends the line; a negative one makes the
            // list insert throw.
            cs.InsertCodeLine(lineNr, codeLine);
        }

        public void AddCodeLine(ECodeSection codeSection, string codeLine)
        {
            CodeSection cs;
            if (!m_FileSections.TryGetValue(codeSection.ToString(), out cs))
                throw new ArgumentException();
            // Indentation 0 adds no padding, so the line is stored exactly as passed.
            cs.AddCodeLine(codeLine, 0);
        }

        public void AddCodeLines(ECodeSection codeSection, IList<string> codeLines)
        {
            CodeSection cs;
            if (!m_FileSections.TryGetValue(codeSection.ToString(), out cs))
                throw new ArgumentException();

            foreach (string s in codeLines)
            {
                cs.AddCodeLine(s, 0);
            }
        }
        
        public AddCodeLine GetAddCodeLine(ECodeSection codeSection)
        {
            CodeSection cs;
            if (!m_FileSections.TryGetValue(codeSection.ToString(), out cs))
                throw new ArgumentException();

            // The delegate is bound to this section's own list, so lines added through it later,
            // with any indentation, are flushed with this file.
            return new AddCodeLine(cs.AddCodeLine);
        }

        public int GetNumberOfSectionLines(ECodeSection codeSection)
        {
            CodeSection cs;
            if (!m_FileSections.TryGetValue(codeSection.ToString(), out cs))
                throw new ArgumentException();

            return cs.GetLineCount();
        }

        internal void FlushCode(bool createBackupFile)
        {
            CodeSection cs;

            // get directory
            if (Path.GetDirectoryName(m_FullFilePath).Length > 0)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(m_FullFilePath));
            }
            
            // backup
            if (createBackupFile && File.Exists(m_FullFilePath))
            {
                // The backup goes next to the file and keeps its extension, so "a.c" and "a.h"
                // get "a.c.bak" and "a.h.bak".
                string backupName = m_FullFilePath + ".bak";
                // Overwrite is true, so a backup left from an earlier run is replaced instead of
                // making the copy throw.
                System.IO.File.Copy(m_FullFilePath, backupName, true);
            }

            // create; the using declaration closes the writer at the end, also when a section
            // write throws.
            using StreamWriter file = System.IO.File.CreateText(m_FullFilePath);

            // Output order is start, includes, constants, declarations, executable code, processor
            // selection, schedule, end; each check skips a section not in the dictionary, which
            // happens only for the schedule block.
            if (m_FileSections.ContainsKey(ECodeSection.StartFileBlock.ToString()))
            {
                cs = m_FileSections[ECodeSection.StartFileBlock.ToString()];
                cs.FlushCodeSection(file);
            }

            if (m_FileSections.ContainsKey(ECodeSection.InclBlock.ToString()))
            {
                cs = m_FileSections[ECodeSection.InclBlock.ToString()];
                cs.FlushCodeSection(file);
            }

            if (m_FileSections.ContainsKey(ECodeSection.ConstBlock.ToString()))
            {
                cs = m_FileSections[ECodeSection.ConstBlock.ToString()];
                cs.FlushCodeSection(file);
            }

            if (m_FileSections.ContainsKey(ECodeSection.DeclBlock.ToString()))
            {
                cs = m_FileSections[ECodeSection.DeclBlock.ToString()];
                cs.FlushCodeSection(file);
            }

            if (m_FileSections.ContainsKey(ECodeSection.ExecBlock.ToString()))
            {
                cs = m_FileSections[ECodeSection.ExecBlock.ToString()];
                cs.FlushCodeSection(file);
            }

            if (m_FileSections.ContainsKey(ECodeSection.ProcSelectionBlock.ToString()))
            {
                cs = m_FileSections[ECodeSection.ProcSelectionBlock.ToString()];
                cs.FlushCodeSection(file);
            }

            if (m_FileSections.ContainsKey(ECodeSection.ScheduleBlock.ToString()))
            {
                cs = m_FileSections[ECodeSection.ScheduleBlock.ToString()];
                cs.FlushCodeSection(file);
            }

            if (m_FileSections.ContainsKey(ECodeSection.EndFileBlock.ToString()))
            {
                cs = m_FileSections[ECodeSection.EndFileBlock.ToString()];
                cs.FlushCodeSection(file);
            }
        }

        public string FileName
        {
            get { return m_FileName; }
        }

        public EFileType FileType
        {
            get { return m_FileType; }
        }
    }
}
