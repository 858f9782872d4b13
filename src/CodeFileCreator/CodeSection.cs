/*
 * Holds the ordered lines of one section of a generated file as strings, applies indentation when
 * a line is added, and writes the lines out unchanged, one per line, when asked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using torneTec.FlexRayMM.AbstractGenerator.Interfaces;
using torneTec.FlexRayMM.MessageManager.Interfaces;

namespace torneTec.FlexRayMM.AbstractGenerator.CodeFileCreator
{
    internal class CodeSection
    {
        private ECodeSection m_SectionType;
        private IList<string> m_SectionBody;
        protected SendMessage m_SendMessage;

        public CodeSection(ECodeSection sectionType, SendMessage sendMessage)
        {
            m_SendMessage = sendMessage;
            m_SectionType = sectionType;
            m_SectionBody = new List<string>();
        }

        public void InsertCodeLine(int lineNr, string codeLine)
        {
            if (lineNr >= m_SectionBody.Count)
                AddCodeLine(codeLine, 0);
            else
                m_SectionBody.Insert(lineNr, codeLine);
        }

        public void AddCodeLine(string codeLine, int indentation)
        {
            // Each indentation level adds two spaces: "x=1;" with indentation 3 is padded to width
            // 4 + 6 = 10, giving six leading spaces.
            string codeLineBuffer = codeLine.PadLeft(codeLine.Length + indentation*2);
            m_SectionBody.Add(codeLineBuffer);
        }

        public string GetCodeLine(int lineNr)
        {
            // Reading past the end throws IOException; a negative lineNr is left to the list
            // indexer, which throws ArgumentOutOfRangeException.
            if (lineNr >= m_SectionBody.Count)
                throw new IOException();
            else
                return m_SectionBody[lineNr].ToString();
        }

        public ECodeSection GetSectionType()
        {
            return m_SectionType;
        }

        public int GetLineCount()
        {
            return m_SectionBody.Count;
        }

        public void FlushCodeSection(StreamWriter file)
        {
            // The writer is neither flushed nor closed here; the caller owns it.
            for (int i = 0; i < m_SectionBody.Count; i++)
            {
                file.WriteLine(m_SectionBody[i]);
            }
        }
    }
}
