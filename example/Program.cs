// Example: a small generator built on the library, run over a data set built in the stand-in
// store. Usage: dotnet run --project example -- <output folder>
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using torneTec.Bus.Common.BusDataAccessSupporter.Interfaces.FlexRayDataModel;
using torneTec.Common.Foundation.BasicDataStructures;
using torneTec.FlexRayMM.AbstractGenerator;
using torneTec.FlexRayMM.AbstractGenerator.CommonHelpers;
using torneTec.FlexRayMM.AbstractGenerator.Interfaces;
using torneTec.FlexRayMM.FlexRayDataModel.Interfaces;
using torneTec.FlexRayMM.MessageManager.Interfaces;

namespace Example
{
    /// <summary>
    /// Declares no members, so GetParameter and the Id, Version and AbsolutePath parameters that
    /// Main fills come from GeneratorSettings.
    /// </summary>
    [Serializable]
    public class SlotTableSettings : GeneratorSettings
    {
        public SlotTableSettings(SendMessage sendMessage) : base(sendMessage)
        {
        }

        /// <summary>
        /// The constructor that serialization calls when it rebuilds a [Serializable] settings
        /// object; it hands the stored state to the base unchanged.
        /// </summary>
        protected SlotTableSettings(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>
    /// Writes, for each membership, the slot ids that it operates on channel A and on channel B.
    /// </summary>
    public class SlotTableGenerator : Generator
    {
        public SlotTableGenerator(SendMessage sendMessage) : base(sendMessage)
        {
        }

        /// <summary>
        /// Builds slots.c in the output folder, holding one C array for each membership and channel
        /// with the sorted slot ids that membership operates there.
        /// </summary>
        public override void GenerateCode(IKMatrixData kMatrixData, IBusCfgData busCfgData)
        {
            base.GenerateCode(kMatrixData, busCfgData);
            // The checker keeps its data sources in static properties, so they are pointed at this
            // run's data before any of its queries run; anything that sets them later replaces
            // them for every user.
            CommonDMChecker.KMatrixData = kMatrixData;
            CommonDMChecker.BusCfgData = busCfgData;
            // The folder comes from the AbsolutePath parameter, which Main sets to a full path;
            // the cast expects a string value.
            string filePath = Path.Combine((string)m_GeneratorSettings.GetParameter("AbsolutePath").Value, "slots.c");
            DeleteFile(filePath);

            ICodeFile file = m_CodeFileCreator.InstantiateCodeFile(EFileType.CSchedule, filePath);
            file.AddCodeLine(ECodeSection.StartFileBlock, "/* Slot ids operated by each membership */");
            // One suffix shared by every array name; the tests expect "_c" plus the configuration
            // id (here "_c7") when the project is prepared for several busses and the id is not 0,
            // else an empty string.
            string postfix = CommonDMChecker.GetConfigIdAsVariablePostfix(busCfgData);
            // Memberships and slot ids are sorted so that the file's order does not depend on the
            // store's order.
            foreach (int membership in CommonDMChecker.GetAllMemberships(busCfgData).OrderBy(id => id))
            {
                foreach (EFlexRayChannelName channel in new[] { EFlexRayChannelName.A, EFlexRayChannelName.B })
                {
                    uint[] slotIds = CommonDMChecker.GetBufferOperatedSlotIdsByMembership(busCfgData, membership, EMembershipDirection.ALL, channel).OrderBy(id => id).ToArray();
                    // A channel where the membership operates no slot gets no line, so no empty
                    // array is written. E.g. membership 1, channel A, suffix "_c7" and slot ids
                    // {11} give: const unsigned short slots_m1_chA_c7[] = { 11 };
                    if (slotIds.Length > 0)
                        file.AddCodeLine(ECodeSection.ScheduleBlock, "const unsigned short slots_m" + membership + "_ch" + channel + postfix + "[] = { " + string.Join(", ", slotIds) + " };");
                }
            }
            // Comes after the last line is added, because the creator writes the run's files
            // together.
            m_CodeFileCreator.FlushCode();
        }
    }

    public static class Program
    {
        public static int Main(string[] args)
        {
            // Exactly one argument, the output folder, is accepted; anything else prints usage and
            // exits with 2, while a finished run exits with 0.
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: dotnet run --project example -- <output folder>");
                return 2;
            }
            SlotTableSettings settings = new SlotTableSettings(Print);
            settings.GetParameter("Id").Value = "SlotTable";
            settings.GetParameter("Version").Value = "1.0";
            // Stored as a full path; the report below rebuilds the same path the same way.
            settings.GetParameter("AbsolutePath").Value = Path.GetFullPath(args[0]);
            SlotTableGenerator generator = new SlotTableGenerator(Print);
            generator.DataObject = settings;

            // Both views handed to GenerateCode read this one store.
            BusDataStore store = BuildDataSet();
            generator.GenerateCode(store.KMatrixData(), store.BusCfgData());
            Console.WriteLine(generator.Id + " " + generator.Version + " wrote " + Path.Combine(Path.GetFullPath(args[0]), "slots.c"));
            return 0;
        }

        /// <summary>
        /// Matches the SendMessage delegate and prints e.g. "Error: IDMSG_GENERALERROR a b" from
        /// the enum names and the parameters joined by spaces.
        /// </summary>
        private static void Print(MessageIDList id, MessagePriority priority, object sender, string[] parameters)
        {
            Console.WriteLine(priority + ": " + id + " " + string.Join(" ", parameters));
        }

        /// <summary>
        /// A cluster with channels A and B; ECU Engine sends in membership 1 and receives in 3,
        /// ECU Brake sends in 2 and receives in 4.
        /// </summary>
        private static BusDataStore BuildDataSet()
        {
            BusDataStore store = new BusDataStore();
            Element cluster = store.Add("KMatrixCluster", "cluster");
            // The channel name is stored as a char and the configuration id below as a uint,
            // because the store's accessors unbox to char? and uint?; an int in either place would
            // make the read throw InvalidCastException.
            Element channelA = store.Add("KMatrixChannel", "chA", cluster).Set("FlexRayChannelName", 'A');
            Element channelB = store.Add("KMatrixChannel", "chB", cluster).Set("FlexRayChannelName", 'B');
            Element controller = store.Add("BusCfgCommunicationController", "cc");
            store.Add("BusCfgProjectSettings", "settings").Set("PreparedForMultipleBussesOnCN", true).Set("ConfigurationId", 7u);

            // Engine sends on A (slot 11) and B (12) and receives on B (21); Brake sends on B (13)
            // and receives on A (22).
            Element engine = Membership(store, "Engine", 1, 3);
            Port(store, "OutPort", engine, controller, channelA, 11);
            Port(store, "OutPort", engine, controller, channelB, 12);
            Port(store, "InPort", engine, controller, channelB, 21);
            Element brake = Membership(store, "Brake", 2, 4);
            Port(store, "OutPort", brake, controller, channelB, 13);
            Port(store, "InPort", brake, controller, channelA, 22);
            return store;
        }

        /// <summary>
        /// Passes -1 for the monitoring membership, as the tests do for a direction a membership
        /// lacks; their expected membership lists never contain -1.
        /// </summary>
        private static Element Membership(BusDataStore store, string ecuId, int tx, int rx)
        {
            return store.Add("BusCfgECUMembership", ecuId).Set("ECUDisableMode", EECUDisableMode.NoDisable).Set("EcuID", ecuId)
                .Set("TxCCMembership", tx).Set("RxCCMembership", rx).Set("MonitoringCCMembership", -1);
        }

        /// <summary>
        /// A simulated HIL port on the channel, with one frame in a CC buffer of the slot id.
        /// </summary>
        private static void Port(BusDataStore store, string kind, Element membership, Element controller, Element channel, int slotId)
        {
            // A port id joins the membership element's id, which is the ECU id, with the slot,
            // e.g. "Engine_11"; the K-matrix port, frame and buffer reuse it with the prefixes k,
            // f and b, so one ECU using one slot twice would give duplicate ids.
            string id = membership.Values["Id"] + "_" + slotId;
            // The port is a child of both its membership and the controller, which is how the
            // store links it to each.
            Element port = store.Add("BusCfg" + kind, id, membership, controller).Set("IsSimulated", true).Set("IsMonitored", false);
            // The channel is linked only here, through the K-matrix port that is a child of both
            // the channel and the bus configuration port.
            store.Add("KMatrix" + kind, "k" + id, channel, port);
            // The frame is a child of the port and of a CC buffer made on the spot, whose slot id
            // is stored as int to match the int? accessor; unlike the tests' ports, no LPDU lies
            // between port and frame.
            store.Add("BusCfgFrame", "f" + id, port, store.Add("BusCfgCCBuffer", "b" + id).Set("SlotId", slotId));
        }
    }
}
