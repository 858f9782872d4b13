/*
 * Exercises the generator library through TestGenerator. Code files are created through its file
 * creator, filled section by section, written out by FlushCode and then read back from a temporary
 * directory. Every test uses one generator whose message callback records each message ID in a
 * list, so a test can assert which messages, if any, the library sent. xUnit builds a new instance
 * for each test, so each test gets its own directory, and Dispose deletes that directory
 * recursively.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.Serialization;
using torneTec.Bus.Common.BusDataAccessSupporter.Interfaces.FlexRayDataModel;
using torneTec.Common.Foundation.BasicDataStructures;
using torneTec.FlexRayMM.AbstractGenerator.CommonHelpers;
using torneTec.FlexRayMM.AbstractGenerator.Interfaces;
using torneTec.FlexRayMM.MessageManager.Interfaces;
using Xunit;

namespace AbstractGenerator.Tests
{
    public class GeneratorTests : IDisposable
    {
        /// <summary>
        /// Only Send fills this list, and it keeps just the ID, so tests compare the sequence of
        /// message IDs and ignore priority, sender and parameters.
        /// </summary>
        private readonly List<MessageIDList> m_Messages = new List<MessageIDList>();
        private readonly TestGenerator m_Generator;
        private readonly string m_Dir = Directory.CreateTempSubdirectory().FullName;

        public GeneratorTests()
        {
            m_Generator = new TestGenerator(Send);
        }

        public void Dispose()
        {
            Directory.Delete(m_Dir, true);
        }

        private void Send(MessageIDList id, MessagePriority priority, object sender, string[] parameters)
        {
            m_Messages.Add(id);
        }

        /// <summary>
        /// Joins the names below the temp directory: InDir("out", "main.c") gives m_Dir/out/main.c.
        /// </summary>
        private string InDir(params string[] names) => Path.Combine(m_Dir, Path.Combine(names));

        [Fact]
        public void FlushCode_WritesSectionsInFixedOrder_ScheduleBlockOnlyInScheduleFiles()
        {
            // Nothing creates the "out" directory before FlushCode, so the successful reads below
            // show that flushing creates it.
            ICodeFile schedule = m_Generator.Files.InstantiateCodeFile(EFileType.CSchedule, InDir("out", "sched.c"));
            ICodeFile source = m_Generator.Files.InstantiateCodeFile(EFileType.CSource, InDir("out", "main.c"));
            // Each line is its own section's name, so the lines read back show the order in which
            // sections are written.
            foreach (ECodeSection section in Enum.GetValues<ECodeSection>())
                schedule.AddCodeLine(section, section.ToString());
            source.AddCodeLines(ECodeSection.ExecBlock, new[] { "a();", "b();" });

            m_Generator.Files.FlushCode();

            Assert.Equal(new[] { "StartFileBlock", "InclBlock", "ConstBlock", "DeclBlock", "ExecBlock", "ProcSelectionBlock", "ScheduleBlock", "EndFileBlock" },
                File.ReadAllLines(InDir("out", "sched.c")));
            Assert.Equal(new[] { "a();", "b();" }, File.ReadAllLines(InDir("out", "main.c")));
            // A plain source file rejects the schedule section, which only the schedule file above
            // accepted.
            Assert.Throws<ArgumentException>(() => source.AddCodeLine(ECodeSection.ScheduleBlock, "x"));
            Assert.Empty(m_Messages);
        }

        [Fact]
        public void Sections_IndentThroughDelegate_InsertPastEndAppends()
        {
            ICodeFile file = m_Generator.Files.InstantiateCodeFile(EFileType.CHeader, InDir("a.h"));
            // The delegate appends to DeclBlock, and the indent level 2 shows up as four leading
            // spaces in the expected output.
            AddCodeLine addCodeLine = file.GetAddCodeLine(ECodeSection.DeclBlock);
            addCodeLine("int x;", 2);
            file.InsertCodeLine(ECodeSection.DeclBlock, 0, "/* first */");
            // Index 99 is past the two existing lines, and the line is appended instead of
            // throwing.
            file.InsertCodeLine(ECodeSection.DeclBlock, 99, "/* last */");

            Assert.Equal(3, file.GetNumberOfSectionLines(ECodeSection.DeclBlock));
            m_Generator.Files.FlushCode();
            Assert.Equal(new[] { "/* first */", "    int x;", "/* last */" }, File.ReadAllLines(InDir("a.h")));
        }

        [Fact]
        public void FlushCode_WithBackup_CopiesOldFileBesideIt_AndSkipsDeletedFiles()
        {
            // Both files already exist, so a flush with backup enabled must copy each old content
            // to name.bak before overwriting it.
            File.WriteAllText(InDir("gen.c"), "old");
            File.WriteAllText(InDir("gen.h"), "old header");
            m_Generator.Files.InstantiateCodeFile(EFileType.CSource, InDir("gen.c")).AddCodeLine(ECodeSection.ExecBlock, "new");
            // gen.h gets no lines, yet its old content is still backed up.
            m_Generator.Files.InstantiateCodeFile(EFileType.CHeader, InDir("gen.h"));
            // The file is registered and then removed from the creator, so the flush must not
            // write it.
            m_Generator.Files.DeleteCodeFile(m_Generator.Files.InstantiateCodeFile(EFileType.CSource, InDir("dropped.c")));

            m_Generator.Files.FlushCode(true);

            Assert.Equal("old", File.ReadAllText(InDir("gen.c.bak")));
            Assert.Equal("old header", File.ReadAllText(InDir("gen.h.bak")));
            Assert.Equal(new[] { "new" }, File.ReadAllLines(InDir("gen.c")));
            Assert.False(File.Exists(InDir("dropped.c")));
        }

        [Fact]
        public void FlushCode_FailingWrite_SendsIoMessageAndThrows()
        {
            // A plain file named blocker makes blocker/x.c impossible to create, because a path
            // cannot pass through a file, and this forces an IO failure during the flush.
            File.WriteAllText(InDir("blocker"), "");
            m_Generator.Files.InstantiateCodeFile(EFileType.CSource, InDir("blocker", "x.c"));

            Assert.Throws<IncompletedCodeGenerationException>(() => m_Generator.Files.FlushCode());
            // The failure shows up both as the exception and as exactly one IO-failure message
            // through the callback.
            Assert.Equal(new[] { MessageIDList.EFAILED_GENERATE_CODE_IO_EXCEPTION }, m_Messages);
        }

        [Fact]
        public void Component_AnswersFromSettings_AndGenerateCodeKeepsData()
        {
            // Id and Version set on the settings are what the generator reports once the settings
            // become its DataObject.
            TestSettings settings = new TestSettings(Send);
            settings.GetParameter("Id").Value = "gen";
            settings.GetParameter("Version").Value = "2.1";
            m_Generator.DataObject = settings;
            BusDataStore store = new BusDataStore();
            IKMatrixData kMatrixData = store.KMatrixData();
            IBusCfgData busCfgData = store.BusCfgData();

            m_Generator.GenerateCode(kMatrixData, busCfgData);
            // The assertions below show that the KMatrix and bus configuration references survive
            // this call and that IsChanged stays false.
            m_Generator.ClearDataStructure();

            Assert.Equal("gen", m_Generator.Id);
            Assert.Equal("2.1", m_Generator.Version);
            Assert.Same(settings, m_Generator.GetGeneratorSettings());
            Assert.Same(kMatrixData, m_Generator.KMatrix);
            Assert.Same(busCfgData, m_Generator.BusCfg);
            Assert.False(m_Generator.IsChanged);
            Assert.Null(m_Generator.GetDeserializationType(null, "any"));
        }

        [Fact]
        public void DeleteFile_ReportsDeletion_AndIsSilentForMissingFile()
        {
            File.WriteAllText(InDir("old.c"), "");

            m_Generator.Delete(InDir("old.c"));
            // Deleting a file that is already gone neither throws nor sends a message, so only one
            // IDMSG_DELETEDFILE is expected.
            m_Generator.Delete(InDir("old.c"));

            Assert.False(File.Exists(InDir("old.c")));
            Assert.Equal(new[] { MessageIDList.IDMSG_DELETEDFILE }, m_Messages);
        }

        [Fact]
        public void DeleteFile_Failure_SendsGeneralErrorAndThrows()
        {
            // A file of a read-only file system: it exists, and no one may delete it.
            Assert.Throws<IncompletedCodeGenerationException>(() => m_Generator.Delete("/proc/version"));
            Assert.Equal(new[] { MessageIDList.IDMSG_GENERALERROR }, m_Messages);
        }

        [Fact]
        public void Settings_StandardParameters_RoundTripThroughSerializer()
        {
            TestSettings settings = new TestSettings(Send);
            settings.GetParameter("Id").Value = "gen";
            settings.GetParameter("AbsolutePath").Value = "/out";
            DataContractSerializer serializer = new DataContractSerializer(typeof(TestSettings));
            MemoryStream stream = new MemoryStream();

            serializer.WriteObject(stream, settings);
            // The stream is rewound to its start so that ReadObject parses what WriteObject just
            // wrote.
            stream.Position = 0;
            TestSettings restored = (TestSettings)serializer.ReadObject(stream);

            // All four standard parameters exist in this order even though only two were set, and
            // an unknown name returns null instead of throwing.
            Assert.Equal(new[] { "Id", "Version", "AbsolutePath", "RelativePath" }, settings.GetParameters().Keys);
            Assert.Null(settings.GetParameter("Unknown"));
            Assert.Equal("gen", restored.GetParameter("Id").Value);
            Assert.Equal("/out", restored.GetParameter("AbsolutePath").Value);
            // RelativePath was never set and comes back as an empty string.
            Assert.Equal("", restored.GetParameter("RelativePath").Value);
        }

        /// <summary>
        /// First has a Description attribute and Second has none, so the test covers both outcomes
        /// of EnumToString.
        /// </summary>
        private enum ETestMode
        {
            [Description("first mode")]
            First,
            Second,
        }

        [Fact]
        public void EnumToString_GivesDescriptionOrName()
        {
            Assert.Equal("first mode", GlobalHelper.EnumToString(ETestMode.First));
            Assert.Equal("Second", GlobalHelper.EnumToString(ETestMode.Second));
        }
    }
}
