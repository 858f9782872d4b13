// Stand-in for the host tool's bus data model: the bus configuration view of the in-memory store.
using torneTec.Bus.Common.BusDataAccessSupporter.Interfaces.FlexRayDataModel;
using torneTec.Bus.Common.BusDataAccessSupporterBase.Interfaces.Common;
using torneTec.FlexRayMM.FlexRayDataModel.Interfaces;
using TorneTec.Hbc.Data;

namespace torneTec.Common.Foundation.BasicDataStructures
{
    public class BusCfgModel : IBusCfgData, IBusCfgEntities
    {
        private readonly BusDataStore m_Store;

        public BusCfgModel(BusDataStore store)
        {
            m_Store = store;
        }

        public IBusCfgEntities Entities => this;

        public BusCfgEntity Element => Of();
        public BusCfgEntity CommunicationController => Of("CommunicationController");
        public BusCfgEntity AbstractPort => Of("InPort", "OutPort");
        public BusCfgEntity InPort => Of("InPort");
        public BusCfgEntity OutPort => Of("OutPort");
        public BusCfgEntity ECUMembership => Of("ECUMembership");
        public BusCfgEntity PortMembership => Of("PortMembership");
        public IBusCfgECU ECU => Of("ECU");
        public BusCfgEntity ProjectSettings => Of("ProjectSettings");
        public BusCfgEntity SignalInstance => Of("SignalInstance");
        public BusCfgEntity Frame => Of("Frame");
        public BusCfgEntity LPDU => Of("LPDU");
        public BusCfgEntity CCBuffer => Of("CCBuffer");

        private BusCfgEntity Of(params string[] types) => new BusCfgEntity(m_Store, types);
    }

    public class BusCfgEntity : Entity, IBusCfgECU
    {
        public BusCfgEntity(BusDataStore store, string[] types) : base(store, "BusCfg", types)
        {
        }

        public BusCfgValues Data { get; } = new BusCfgValues();
        public BusCfgRelations Relations { get; } = new BusCfgRelations();
    }

    public class BusCfgValues : IBusCfgECUMembershipData
    {
        public IDataAccessor<string> Id => new DataAccessor<string>(nameof(Id));
        public IDataAccessor<string> EntityTypeName => new DataAccessor<string>(nameof(EntityTypeName));
        public IDataAccessor<bool?> IsMonitored => new DataAccessor<bool?>(nameof(IsMonitored));
        public IDataAccessor<bool?> IsSimulated => new DataAccessor<bool?>(nameof(IsSimulated));
        public IDataAccessor<EECUDisableMode?> ECUDisableMode => new DataAccessor<EECUDisableMode?>(nameof(ECUDisableMode));
        public IDataAccessor<int?> TxCCMembership => new DataAccessor<int?>(nameof(TxCCMembership));
        public IDataAccessor<int?> RxCCMembership => new DataAccessor<int?>(nameof(RxCCMembership));
        public IDataAccessor<int?> MonitoringCCMembership => new DataAccessor<int?>(nameof(MonitoringCCMembership));
        public IDataAccessor<string> EcuID => new DataAccessor<string>(nameof(EcuID));
        public IDataAccessor<string> HilPortID => new DataAccessor<string>(nameof(HilPortID));
        public IDataAccessor<int?> Membership => new DataAccessor<int?>(nameof(Membership));
        public IDataAccessor<ESupportedBoardType?> BoardType => new DataAccessor<ESupportedBoardType?>(nameof(BoardType));
        public IDataAccessor<bool?> PreparedForMultipleBussesOnCN => new DataAccessor<bool?>(nameof(PreparedForMultipleBussesOnCN));
        public IDataAccessor<uint?> ConfigurationId => new DataAccessor<uint?>(nameof(ConfigurationId));
        public IDataAccessor<bool?> CommonTXBufferMode => new DataAccessor<bool?>(nameof(CommonTXBufferMode));
        public IDataAccessor<int?> SlotId => new DataAccessor<int?>(nameof(SlotId));
    }

    public class BusCfgRelations
    {
        public IRelationAccessor IsParentOfBusCfgInPort => new Relation(true, "BusCfgInPort");
        public IRelationAccessor IsParentOfBusCfgOutPort => new Relation(true, "BusCfgOutPort");
        public IRelationAccessor IsParentOfBusCfgAbstractPort => new Relation(true, "BusCfgInPort", "BusCfgOutPort");
        public IRelationAccessor IsChildOfBusCfgAbstractPort => new Relation(false, "BusCfgInPort", "BusCfgOutPort");
        public IRelationAccessor IsChildOfBusCfgECUMembership => new Relation(false, "BusCfgECUMembership");
        public IRelationAccessor IsChildOfBusCfgCommunicationTask => new Relation(false, "BusCfgCommunicationTask");
        public IRelationAccessor IsParentOfBusCfgPortMembership => new Relation(true, "BusCfgPortMembership");
        public IRelationAccessor IsParentOfBusCfgFrame => new Relation(true, "BusCfgFrame");
        public IRelationAccessor IsChildOfBusCfgFrame => new Relation(false, "BusCfgFrame");
        public IRelationAccessor IsChildOfBusCfgLPDU => new Relation(false, "BusCfgLPDU");
        public IRelationAccessor IsChildOfBusCfgCCBuffer => new Relation(false, "BusCfgCCBuffer");
        public IRelationAccessor ECUSignalInstanceRef => new Relation(true, "KMatrixSignalInstance");
        public IRelationAccessor ECUFrameRef => new Relation(true, "KMatrixFrame");
        public IRelationAccessor ECULPDURef => new Relation(true, "KMatrixLPDU");
    }
}
