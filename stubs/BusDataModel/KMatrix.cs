// Stand-in for the host tool's bus data model: the K-matrix view of the in-memory store.
using torneTec.Bus.Common.BusDataAccessSupporter.Interfaces.FlexRayDataModel;
using torneTec.Bus.Common.BusDataAccessSupporterBase.Interfaces.Common;

namespace torneTec.Common.Foundation.BasicDataStructures
{
    public class KMatrixModel : IKMatrixData, IKMatrixEntities
    {
        private readonly BusDataStore m_Store;

        public KMatrixModel(BusDataStore store)
        {
            m_Store = store;
        }

        public IKMatrixEntities Entities => this;

        public KMatrixEntity Element => Of();
        public IKMatrixChannel Channel => Of("Channel");
        public KMatrixEntity Cluster => Of("Cluster");
        public KMatrixEntity AbstractPort => Of("InPort", "OutPort");
        public KMatrixEntity OutPort => Of("OutPort");
        public KMatrixEntity SignalInstance => Of("SignalInstance");
        public KMatrixEntity Frame => Of("Frame");
        public KMatrixEntity LPDU => Of("LPDU");
        public KMatrixEntity Signal => Of("Signal");
        public KMatrixEntity TransmissionModeDeclaration => Of("TransmissionModeDeclaration");
        public KMatrixEntity ECU => Of("ECU");

        private KMatrixEntity Of(params string[] types) => new KMatrixEntity(m_Store, types);
    }

    public class KMatrixEntity : Entity, IKMatrixChannel
    {
        public KMatrixEntity(BusDataStore store, string[] types) : base(store, "KMatrix", types)
        {
        }

        public KMatrixValues Data { get; } = new KMatrixValues();
        public KMatrixRelations Relations { get; } = new KMatrixRelations();
    }

    public class KMatrixValues
    {
        public IDataAccessor<string> Id => new DataAccessor<string>(nameof(Id));
        public IDataAccessor<string> EntityTypeName => new DataAccessor<string>(nameof(EntityTypeName));
        public IDataAccessor<string> ShortName => new DataAccessor<string>(nameof(ShortName));
        public IDataAccessor<char?> FlexRayChannelName => new DataAccessor<char?>(nameof(FlexRayChannelName));
        public IDataAccessor<bool?> IsVariant => new DataAccessor<bool?>(nameof(IsVariant));
    }

    public class KMatrixRelations
    {
        public IRelationAccessor IsChildOfKMatrixCluster => new Relation(false, "KMatrixCluster");
        public IRelationAccessor IsParentOfKMatrixChannel => new Relation(true, "KMatrixChannel");
        public IRelationAccessor IsChildOfKMatrixChannel => new Relation(false, "KMatrixChannel");
        public IRelationAccessor IsParentOfKMatrixAbstractPort => new Relation(true, "KMatrixInPort", "KMatrixOutPort");
        public IRelationAccessor IsChildOfKMatrixAbstractPort => new Relation(false, "KMatrixInPort", "KMatrixOutPort");
        public IRelationAccessor IsParentOfKMatrixSignalInstance => new Relation(true, "KMatrixSignalInstance");
        public IRelationAccessor IsChildOfKMatrixECU => new Relation(false, "KMatrixECU");
    }
}
