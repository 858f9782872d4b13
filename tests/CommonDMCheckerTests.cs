/*
 * Exercises the static CommonDMChecker queries against small data sets built in the in-memory
 * store. DataSet builds a cluster, its channels and one controller, and points the checker's
 * static KMatrixData and BusCfgData at its store, so each new DataSet replaces the sources set by
 * the one before. xUnit makes a new test class instance for each test, so every test starts from a
 * fresh DataSet plus the two memberships, four ports and one port membership that the constructor
 * adds. The Collection attribute keeps classes of that collection from running in parallel while
 * they share the checker's static state.
 */
using System;
using System.Globalization;
using System.Linq;
using torneTec.Bus.Common.BusDataAccessSupporterBase.Interfaces.Exceptions;
using torneTec.Common.Foundation.BasicDataStructureInterfaces;
using torneTec.Common.Foundation.BasicDataStructures;
using torneTec.FlexRayMM.AbstractGenerator.CommonHelpers;
using torneTec.FlexRayMM.FlexRayDataModel.Interfaces;
using TorneTec.Hbc.Data;
using Xunit;

namespace AbstractGenerator.Tests
{
    /// <summary>
    /// A data set in the stand-in store: a cluster with channel A (and B), one controller, and
    /// the checker's static data sources pointed at it.
    /// </summary>
    internal class DataSet
    {
        /// <summary>
        /// The store holds both models, so ids must differ across them; Port and Membership use
        /// prefixes for this, e.g. "p1" for the bus configuration port and "kp1" for its K-matrix
        /// port.
        /// </summary>
        public readonly BusDataStore Store = new BusDataStore();
        public readonly Element ChannelA;
        /// <summary>
        /// Stays null when the data set is built with a single channel.
        /// </summary>
        public readonly Element ChannelB;
        public readonly Element Controller;

        /// <summary>
        /// Every test that builds a DataSet repoints the checker's static sources; for the rest of
        /// that test the checker no longer sees any data set built earlier.
        /// </summary>
        public DataSet(bool dualChannel = true)
        {
            Element cluster = Store.Add("KMatrixCluster", "cluster");
            ChannelA = Store.Add("KMatrixChannel", "chA", cluster).Set("FlexRayChannelName", 'A');
            if (dualChannel)
                ChannelB = Store.Add("KMatrixChannel", "chB", cluster).Set("FlexRayChannelName", 'B');
            // The one controller that every port made by Port is linked under.
            Controller = Store.Add("BusCfgCommunicationController", "cc");
            CommonDMChecker.KMatrixData = Store.KMatrixData();
            CommonDMChecker.BusCfgData = Store.BusCfgData();
        }

        /// <summary>
        /// Finds the first element with the id in either model; First throws
        /// InvalidOperationException when no element has it.
        /// </summary>
        public Element Get(string id) => Store.Elements.First(e => id.Equals(e.Values["Id"]));

        /// <summary>
        /// An ECU membership of the ECU "ecuId", which the K-matrix knows by the short name
        /// "Short" + ecuId.
        /// </summary>
        public Element Membership(string ecuId, EECUDisableMode mode, int tx, int rx, int mon)
        {
            // The K-matrix ECU takes the plain ecuId as its id, which is how Port finds it later
            // through the membership's EcuID.
            Store.Add("KMatrixECU", ecuId).Set("ShortName", "Short" + ecuId);
            return Store.Add("BusCfgECUMembership", "m" + ecuId).Set("ECUDisableMode", mode).Set("EcuID", ecuId)
                .Set("TxCCMembership", tx).Set("RxCCMembership", rx).Set("MonitoringCCMembership", mon);
        }

        /// <summary>
        /// A simulated HIL port of the controller under the membership, mapped to a K-matrix port
        /// of the channel and the membership's ECU; its LPDU "l" + id holds its frame "f" + id,
        /// which lies in a CC buffer with the slot id and refers to the K-matrix frame "kf" + id.
        /// </summary>
        public Element Port(string id, bool isOutPort, Element membership, Element channel, int slotId, bool monitored = false)
        {
            string kind = isOutPort ? "OutPort" : "InPort";
            Element port = Store.Add("BusCfg" + kind, id, membership, Controller).Set("IsSimulated", true).Set("IsMonitored", monitored);
            // The K-matrix port hangs under the channel, the bus configuration port and the
            // membership's K-matrix ECU; the channel is reachable only through this link.
            Element kmatrixPort = Store.Add("KMatrix" + kind, "k" + id, channel, port, Get((string)membership.Values["EcuID"]));
            Element lpdu = Store.Add("BusCfgLPDU", "l" + id, port);
            // SlotId is stored as int because the store's accessor unboxes it to int?; a uint here
            // would make the read throw InvalidCastException.
            Element buffer = Store.Add("BusCfgCCBuffer", "b" + id).Set("SlotId", slotId);
            // E.g. Port("p1", true, mE1, chA, 10) gives out-port p1, K-matrix port kp1, LPDU lp1,
            // CC buffer bp1 with slot 10, frame fp1 under p1, lp1 and bp1, and K-matrix frame kfp1
            // under kp1 and fp1.
            Element frame = Store.Add("BusCfgFrame", "f" + id, port, lpdu, buffer);
            Store.Add("KMatrixFrame", "kf" + id, kmatrixPort, frame);
            return port;
        }
    }

    /// <summary>
    /// Tests in this collection do not run in parallel, which matters because all of them overwrite
    /// the checker's static data sources.
    /// </summary>
    [Collection("CommonDMChecker")]
    public class CommonDMCheckerTests
    {
        private readonly DataSet m_Data = new DataSet();
        private readonly Element m_Tx;
        private readonly Element m_Rx;

        /// <summary>
        /// E1 (not disabled, TX membership 1) sends on out-ports p1 (A, slot 10), p2 (B, slot 20)
        /// and p4 (B, slot 40), which has a port membership 4 of its own; E2 (enabled, RX
        /// membership 2) receives on in-port p3 (A, slot 30).
        /// </summary>
        public CommonDMCheckerTests()
        {
            // -1 is passed for each direction a membership does not have; none of the expected
            // membership lists below contains it.
            m_Tx = m_Data.Membership("E1", EECUDisableMode.NoDisable, 1, -1, -1);
            m_Rx = m_Data.Membership("E2", EECUDisableMode.Enabled, -1, 2, -1);
            m_Data.Port("p1", true, m_Tx, m_Data.ChannelA, 10);
            m_Data.Port("p2", true, m_Tx, m_Data.ChannelB, 20);
            m_Data.Port("p3", false, m_Rx, m_Data.ChannelA, 30);
            m_Data.Port("p4", true, m_Tx, m_Data.ChannelB, 40);
            // The port membership names p4 by its HilPortID and brings membership 4, which the
            // tests expect to replace E1's TX membership 1 for that port.
            m_Data.Store.Add("BusCfgPortMembership", "pm4", m_Tx).Set("HilPortID", "p4").Set("Membership", 4);
        }

        [Fact]
        public void LegacyBdasSetter_FillsBothDataSources()
        {
            // Both sources are cleared first, so the assertion below can pass only if the setter
            // fills them.
            CommonDMChecker.KMatrixData = null;
            CommonDMChecker.BusCfgData = null;
#pragma warning disable CS0618
            // The warning suppressed around this line is CS0618, the use of a member marked
            // obsolete.
            CommonDMChecker.bdas = m_Data.Store;
#pragma warning restore CS0618

            Assert.Equal("B", CommonDMChecker.GetFlexRayChannelNameOf(m_Data.Get("p2")));
        }

        [Fact]
        public void ChannelChecks_InDualChannelCluster()
        {
            Element frame = m_Data.Get("fp1");

            // Both channels hold ports, so the checks for more than one channel and for channel B
            // in use are expected to hold.
            Assert.True(CommonDMChecker.MoreThanOneChannelIsUsed(CommonDMChecker.KMatrixData));
            Assert.True(CommonDMChecker.IsChannelB_Used(CommonDMChecker.KMatrixData));
            Assert.Equal("B", CommonDMChecker.GetFlexRayChannelNameOf(m_Data.Get("fp2")));
            // Frame fp1 lies on channel A, giving "_chA" with either value of the second argument.
            Assert.Equal("_chA", CommonDMChecker.GetFlexRayChannelPostfix(frame, 1));
            m_Data.Get("lp1").Set("CommonTXBufferMode", true);
            // Once lp1, the LPDU holding fp1, is in common TX buffer mode, the postfix becomes
            // "_chAB" with 1 as the second argument but stays "_chA" with 0.
            Assert.Equal("_chAB", CommonDMChecker.GetFlexRayChannelPostfix(frame, 1));
            Assert.Equal("_chA", CommonDMChecker.GetFlexRayChannelPostfix(frame, 0));
        }

        [Fact]
        public void ChannelChecks_InSingleChannelCluster()
        {
            // This DataSet replaces m_Data as the checker's source, so only the one channel of
            // this store is seen.
            DataSet single = new DataSet(false);
            Element membership = single.Membership("E1", EECUDisableMode.NoDisable, 1, -1, -1);
            single.Port("p1", true, membership, single.ChannelA, 10);

            Assert.False(CommonDMChecker.MoreThanOneChannelIsUsed(CommonDMChecker.KMatrixData));
            Assert.False(CommonDMChecker.IsChannelB_Used(CommonDMChecker.KMatrixData));
            // With a single channel the postfix is empty even though fp1 lies on channel A.
            Assert.Equal("", CommonDMChecker.GetFlexRayChannelPostfix(single.Get("fp1"), 0));
        }

        [Fact]
        public void ElementOfWrongType_ThrowsIncorrectEntityType()
        {
            // The controller is neither a frame nor a port; the last call shows a port is refused
            // where a frame is expected.
            Assert.Throws<IncorrectEntityTypeException>(() => CommonDMChecker.GetFlexRayChannelPostfix(m_Data.Controller, 0));
            Assert.Throws<IncorrectEntityTypeException>(() => CommonDMChecker.GetFlexRayChannelNameOf(m_Data.Controller));
            Assert.Throws<IncorrectEntityTypeException>(() => CommonDMChecker.GetCommonBufferModeFrom(m_Data.Get("p1")));
        }

        [Fact]
        public void Memberships_OfControllerAndAll_PortMembershipReplacesTx()
        {
            // Ids 1 (E1's TX), 2 (E2's RX) and 4 (p4's port membership), without -1; sorted
            // because the order of the result is not asserted.
            Assert.Equal(new[] { 1, 2, 4 }, CommonDMChecker.GetMembershipIdsByController(m_Data.Controller).OrderBy(id => id));
            Assert.Equal(new[] { 1, 2, 4 }, CommonDMChecker.GetAllMemberships(CommonDMChecker.BusCfgData).OrderBy(id => id));
            // Only E2 has an RX membership, so the RX direction yields 2 alone.
            Assert.Equal(new[] { 2 }, CommonDMChecker.GetAllMemberships(CommonDMChecker.BusCfgData, EMembershipDirection.RX));
            // The short name comes from the K-matrix ECU that shares the membership's EcuID,
            // "ShortE1" for E1.
            Assert.Equal(new[] { "ShortE1" }, CommonDMChecker.GetEcuShortNameByMembership(CommonDMChecker.KMatrixData, CommonDMChecker.BusCfgData, 1));
            // The lookup for E2 is asserted only after its monitoring id is set to null.
            m_Rx.Set("MonitoringCCMembership", null);
            Assert.Equal(new[] { "ShortE2" }, CommonDMChecker.GetEcuShortNameByMembership(CommonDMChecker.KMatrixData, CommonDMChecker.BusCfgData, 2));
        }

        [Fact]
        public void ControllerUse_CountsOnlyEnabledMemberships()
        {
            // E2's RX membership is enabled; E1's TX membership is not.
            Assert.True(CommonDMChecker.ControllerIsUsedForMembershipOperation(m_Data.Controller));
            // E1's disable mode is NoDisable, so only E2's RX membership counts and TX does not.
            Assert.True(CommonDMChecker.ControllerIsUsedForMembershipOperation(m_Data.Controller, EMembershipDirection.RX));
            Assert.False(CommonDMChecker.ControllerIsUsedForMembershipOperation(m_Data.Controller, EMembershipDirection.TX));
            m_Tx.Set("ECUDisableMode", EECUDisableMode.Enabled);
            Assert.True(CommonDMChecker.ControllerIsUsedForMembershipOperation(m_Data.Controller, EMembershipDirection.TX));
            // A membership without a TX, RX or monitoring id is no match, and no error.
            m_Tx.Set("TxCCMembership", null);
            m_Rx.Set("MonitoringCCMembership", null);
            // With TX id null, E1 no longer counts for TX although it is now enabled.
            Assert.False(CommonDMChecker.ControllerIsUsedForMembershipOperation(m_Data.Controller, EMembershipDirection.TX));
            // Any direction still matches through E2's RX membership 2, which stays set.
            Assert.True(CommonDMChecker.ControllerIsUsedForMembershipOperation(m_Data.Controller));
        }

        [Fact]
        public void SlotIds_PerChannel_OnlyForNotDisabledMemberships()
        {
            // For slot ids it is the other way round from controller use: E1 with NoDisable
            // counts, E2 while Enabled gives nothing.
            Assert.Equal(new uint[] { 10 }, CommonDMChecker.GetBufferOperatedSlotIdsByMembership(CommonDMChecker.BusCfgData, 1, EMembershipDirection.ALL, EFlexRayChannelName.A));
            // Only 20, not 40: p4 also lies on channel B but falls under its port membership 4
            // rather than membership 1.
            Assert.Equal(new uint[] { 20 }, CommonDMChecker.GetBufferOperatedSlotIdsByMembership(CommonDMChecker.BusCfgData, 1, EMembershipDirection.ALL, EFlexRayChannelName.B));
            // Channel AB joins both channels' slots; sorted because the order is not asserted.
            Assert.Equal(new uint[] { 10, 20 }, CommonDMChecker.GetBufferOperatedSlotIdsByMembership(CommonDMChecker.BusCfgData, 1, EMembershipDirection.ALL, EFlexRayChannelName.AB).OrderBy(id => id));
            Assert.Empty(CommonDMChecker.GetBufferOperatedSlotIdsByMembership(CommonDMChecker.BusCfgData, 2, EMembershipDirection.ALL, EFlexRayChannelName.AB));
            m_Rx.Set("ECUDisableMode", EECUDisableMode.NoDisable);
            // After E2 is switched to NoDisable its in-port p3 on channel A yields slot 30.
            Assert.Equal(new uint[] { 30 }, CommonDMChecker.GetBufferOperatedSlotIdsByMembership(CommonDMChecker.BusCfgData, 2, EMembershipDirection.ALL, EFlexRayChannelName.A));
        }

        [Fact]
        public void HardwareAndProjectSettings()
        {
            // FRGateway is expected to count as SmartHIL hardware, Other not.
            Element ecu = m_Data.Store.Add("BusCfgECU", "ecu").Set("BoardType", ESupportedBoardType.FRGateway);
            // The configuration id is stored as uint to match the store's uint? accessor.
            Element settings = m_Data.Store.Add("BusCfgProjectSettings", "settings").Set("PreparedForMultipleBussesOnCN", true).Set("ConfigurationId", 3u);
            // An out-port under a communication task rather than a membership, for the task check
            // below.
            Element taskPort = m_Data.Store.Add("BusCfgOutPort", "p5", m_Data.Store.Add("BusCfgCommunicationTask", "task"));

            Assert.True(CommonDMChecker.SmartHILHardwareSelected(CommonDMChecker.BusCfgData));
            ecu.Set("BoardType", ESupportedBoardType.Other);
            Assert.False(CommonDMChecker.SmartHILHardwareSelected(CommonDMChecker.BusCfgData));
            // The postfix is "_c" plus the id only while the project is prepared for several
            // busses and the id is not 0; each assertion below removes one of these.
            Assert.Equal("_c3", CommonDMChecker.GetConfigIdAsVariablePostfix(CommonDMChecker.BusCfgData));
            settings.Set("ConfigurationId", 0u);
            Assert.Equal("", CommonDMChecker.GetConfigIdAsVariablePostfix(CommonDMChecker.BusCfgData));
            settings.Set("ConfigurationId", 3u).Set("PreparedForMultipleBussesOnCN", false);
            Assert.Equal("", CommonDMChecker.GetConfigIdAsVariablePostfix(CommonDMChecker.BusCfgData));
            BusDataStore other = new BusDataStore();
            other.Add("BusCfgProjectSettings", "settings").Set("PreparedForMultipleBussesOnCN", true).Set("ConfigurationId", 5u);
            // A separate store passed as argument gives "_c5", so this query reads its argument,
            // not the static source set to m_Data.
            Assert.Equal("_c5", CommonDMChecker.GetConfigIdAsVariablePostfix(other.BusCfgData()));
            Assert.True(CommonDMChecker.IsConnectedWithTask(taskPort));
            Assert.False(CommonDMChecker.IsConnectedWithTask(m_Data.Get("p2")));
            // Transmission modes count as present as soon as any declaration element exists.
            Assert.False(CommonDMChecker.ComClusterHasTransmissionModes(CommonDMChecker.KMatrixEntities));
            m_Data.Store.Add("KMatrixTransmissionModeDeclaration", "mode");
            Assert.True(CommonDMChecker.ComClusterHasTransmissionModes(CommonDMChecker.KMatrixEntities));
            // False while lp1 has no CommonTXBufferMode value at all; true once it is set.
            Assert.False(CommonDMChecker.GetCommonBufferModeFrom(m_Data.Get("fp1")));
            m_Data.Get("lp1").Set("CommonTXBufferMode", true);
            Assert.True(CommonDMChecker.GetCommonBufferModeFrom(m_Data.Get("fp1")));
        }

        [Fact]
        public void ParameterReading_ConvertsInEnUs_HandsBackElementsOnlyAsIObjectBase()
        {
            Element element = m_Data.Get("p1").Set("Rate", 1.5).Set("Ref", m_Data.Get("p2"));
            CultureInfo culture = CultureInfo.CurrentCulture;
            // de-DE writes 1.5 as "1,5", so getting "1.5" shows the conversion does not use the
            // current culture.
            CultureInfo.CurrentCulture = CultureInfo.GetCultureInfo("de-DE");
            try
            {
                // IsSimulated is set on p1; SlotId is absent on a port, so the second check is
                // false.
                Assert.True(CommonDMChecker.ParameterIsNotNull(element, CommonDMChecker.BusCfgEntities.AbstractPort.Data.IsSimulated));
                Assert.False(CommonDMChecker.ParameterIsNotNull(element, CommonDMChecker.BusCfgEntities.CCBuffer.Data.SlotId));
                Assert.Equal("1.5", CommonDMChecker.GetParameterValue<string, double?>(element, new DataAccessor<double?>("Rate")));
                // A value that is not stored gives null rather than an error.
                Assert.Null(CommonDMChecker.GetParameterValue<string, double?>(element, new DataAccessor<double?>("None")));
                // A stored element comes back as the very same instance when asked for as
                // IObjectBase, but asking for it as a string throws InvalidCastException.
                Assert.Same(m_Data.Get("p2"), CommonDMChecker.GetParameterValue<IObjectBase, object>(element, new DataAccessor<object>("Ref")));
                Assert.Throws<InvalidCastException>(() => CommonDMChecker.GetParameterValue<string, object>(element, new DataAccessor<object>("Ref")));
            }
            finally
            {
                // The culture is restored in finally so that later tests on this thread see the
                // original culture even if an assertion fails.
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void SendingEcusOfSignal_PerChannel_VariantsLeftOutOnRequest()
        {
            Element sender1 = m_Data.Store.Add("KMatrixECU", "S1");
            Element sender2 = m_Data.Store.Add("KMatrixECU", "S2");
            Element receiver = m_Data.Store.Add("KMatrixECU", "R");
            Element signal = m_Data.Store.Add("KMatrixSignal", "sig");
            // Each signal instance hangs under the signal and a K-matrix port; S1 sends on channel
            // A, S2 on channel B, and R only receives on A, so it is never among the senders.
            m_Data.Store.Add("KMatrixSignalInstance", "si1", signal, m_Data.Store.Add("KMatrixOutPort", "o1", m_Data.ChannelA, sender1));
            Element variant = m_Data.Store.Add("KMatrixSignalInstance", "si2", signal, m_Data.Store.Add("KMatrixOutPort", "o2", m_Data.ChannelB, sender2));
            m_Data.Store.Add("KMatrixSignalInstance", "si3", signal, m_Data.Store.Add("KMatrixInPort", "i3", m_Data.ChannelA, receiver));

            // Channel "A" gives S1 only; "AB" adds S2 from channel B.
            Assert.Equal(new[] { sender1 }, CommonDMChecker.GetSendingEcusOfKmatrixSignal(signal, false, "A"));
            Assert.Equal(new[] { sender1, sender2 }, CommonDMChecker.GetSendingEcusOfKmatrixSignal(signal, false, "AB"));
            variant.Set("IsVariant", true);
            Assert.Equal(new[] { sender1, sender2 }, CommonDMChecker.GetSendingEcusOfKmatrixSignal(signal, false, "AB"));
            // Marking si2 as a variant changes nothing until the flag asks for variants to be left
            // out, which drops S2.
            Assert.Equal(new[] { sender1 }, CommonDMChecker.GetSendingEcusOfKmatrixSignal(signal, true, "AB"));
            // An ECU passed where a signal is expected is refused.
            Assert.Throws<IncorrectEntityTypeException>(() => CommonDMChecker.GetSendingEcusOfKmatrixSignal(sender1, false, "A"));
        }
    }
}
