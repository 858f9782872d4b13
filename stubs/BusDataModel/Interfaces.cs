// Stand-in for the host tool's bus data model: the interfaces, enums, exception and extension
// that the library names, each in the namespace that its users import. The working store behind
// them is in Store.cs, KMatrix.cs and BusCfg.cs.
using System;
using System.Collections.Generic;
using System.Linq;
using torneTec.Bus.Common.BusDataAccessSupporter.Interfaces.FlexRayDataModel;
using torneTec.Bus.Common.BusDataAccessSupporterBase.Interfaces.Common;
using torneTec.Common.Foundation.BasicDataStructureInterfaces;
using torneTec.Common.Foundation.BasicDataStructures;
using torneTec.FlexRayMM.FlexRayDataModel.Interfaces;
using TorneTec.Hbc.Data;

namespace torneTec.Common.Foundation.BasicDataStructureInterfaces
{
    /// <summary>
    /// An element of the bus data model.
    /// </summary>
    public interface IObjectBase
    {
    }
}

namespace torneTec.Common.Foundation.BasicDataStructures.Enumerable
{
    public static class EnumerableExtensions
    {
        public static bool HasAtLeastCountValues<T>(this IEnumerable<T> values, int count)
        {
            return values.Take(count).Count() == count;
        }
    }
}

namespace torneTec.Bus.Common.BusDataAccessSupporterBase.Interfaces.Common
{
    public interface IDataAccessor<T>
    {
        T GetValue(IObjectBase element);
    }

    public interface IRelationAccessor
    {
        IEnumerable<IObjectBase> Children(IObjectBase element);
    }

    public interface IAbstractBusEntity
    {
        bool CanHandleEntity(IObjectBase element);
    }
}

namespace torneTec.Bus.Common.BusDataAccessSupporterBase.Interfaces.Exceptions
{
    public class IncorrectEntityTypeException : Exception
    {
        public IncorrectEntityTypeException(string id, string entityTypeName)
            : base("Element '" + id + "' has the unexpected entity type '" + entityTypeName + "'.")
        {
        }
    }
}

namespace torneTec.Bus.Common.BusDataAccessSupporter.Interfaces
{
    public interface IBusDataAccessSupporter
    {
        BusDataStore FlexRayDataModel { get; }
    }
}

namespace torneTec.Bus.Common.BusDataAccessSupporter.Interfaces.FlexRayDataModel
{
    public interface IKMatrixData
    {
        IKMatrixEntities Entities { get; }
    }

    public interface IBusCfgData
    {
        IBusCfgEntities Entities { get; }
    }

    public interface IKMatrixEntities
    {
        KMatrixEntity Element { get; }
        IKMatrixChannel Channel { get; }
        KMatrixEntity Cluster { get; }
        KMatrixEntity AbstractPort { get; }
        KMatrixEntity OutPort { get; }
        KMatrixEntity SignalInstance { get; }
        KMatrixEntity Frame { get; }
        KMatrixEntity LPDU { get; }
        KMatrixEntity Signal { get; }
        KMatrixEntity TransmissionModeDeclaration { get; }
        KMatrixEntity ECU { get; }
    }

    public interface IBusCfgEntities
    {
        BusCfgEntity Element { get; }
        BusCfgEntity CommunicationController { get; }
        BusCfgEntity AbstractPort { get; }
        BusCfgEntity InPort { get; }
        BusCfgEntity OutPort { get; }
        BusCfgEntity ECUMembership { get; }
        BusCfgEntity PortMembership { get; }
        IBusCfgECU ECU { get; }
        BusCfgEntity ProjectSettings { get; }
        BusCfgEntity SignalInstance { get; }
        BusCfgEntity Frame { get; }
        BusCfgEntity LPDU { get; }
        BusCfgEntity CCBuffer { get; }
    }

    public interface IKMatrixChannel
    {
        IEnumerable<IObjectBase> TopNodes { get; }
        KMatrixValues Data { get; }
        KMatrixRelations Relations { get; }
    }

    public interface IBusCfgECU
    {
        IEnumerable<IObjectBase> TopNodes { get; }
        BusCfgValues Data { get; }
    }

    public interface IBusCfgECUMembershipData
    {
        IDataAccessor<EECUDisableMode?> ECUDisableMode { get; }
        IDataAccessor<int?> TxCCMembership { get; }
        IDataAccessor<int?> RxCCMembership { get; }
        IDataAccessor<int?> MonitoringCCMembership { get; }
        IDataAccessor<string> EcuID { get; }
    }
}

namespace torneTec.FlexRayMM.FlexRayDataModel.Interfaces
{
    public enum EECUDisableMode
    {
        NoDisable,
        Enabled,
    }
}

namespace TorneTec.Hbc.Data
{
    public enum ESupportedBoardType
    {
        FRGateway,
        Other,
    }
}
