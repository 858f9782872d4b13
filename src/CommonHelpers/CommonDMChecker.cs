/*
 * Static helpers that answer questions about a FlexRay setup held in two data models: a bus
 * configuration (ECUs, controllers, ports, ECU and port memberships, CC buffers) and a KMatrix
 * network description (clusters, channels, ports, signals). The shared state is the static
 * KMatrixData and BusCfgData pair, set directly or through the bdas setter; almost every member
 * reads it through KMatrixEntities and BusCfgEntities, so it must be assigned before other calls.
 * Membership queries gather membership ids from a controller's in- and out-ports. Slot queries
 * then walk ECU memberships with a given id and sort each matching port's CC buffer slot ids into
 * channel A, B and combined sets. Channel helpers follow relations from a bus-config element to
 * its KMatrix port and channel to build suffixes such as "_chA", "_chAB" or "_c3". Several methods
 * take a data object as an argument but still read some relations and accessors through the static
 * entities.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

using TorneTec.Hbc.Data;
using torneTec.Bus.Common.BusDataAccessSupporter.Interfaces;
using torneTec.Bus.Common.BusDataAccessSupporter.Interfaces.FlexRayDataModel;
using torneTec.Bus.Common.BusDataAccessSupporterBase.Interfaces.Common;
using torneTec.Bus.Common.BusDataAccessSupporterBase.Interfaces.Exceptions;
using torneTec.Common.Foundation.BasicDataStructures;
using torneTec.Common.Foundation.BasicDataStructures.Enumerable;
using torneTec.Common.Foundation.BasicDataStructureInterfaces;

using torneTec.FlexRayMM.FlexRayDataModel.Interfaces;


namespace torneTec.FlexRayMM.AbstractGenerator.CommonHelpers
{
    public static partial class CommonDMChecker
    {
        /// <summary>
        /// Assigning a supporter stores it and then derives both KMatrixData and BusCfgData from
        /// its FlexRayDataModel, replacing any values set directly; reading returns the stored
        /// supporter.
        /// </summary>
        [Obsolete("Will be removed. Use KMatrixData, BusCfgData instead.")]
        public static IBusDataAccessSupporter bdas
        {
            get { return bdasIntern; }
            set { 
                bdasIntern = value;
                // bdasIntern is assigned first, so the getter returns the new supporter even if
                // deriving the data models throws afterwards.
                KMatrixData = bdasIntern.FlexRayDataModel.KMatrixData();
                BusCfgData = bdasIntern.FlexRayDataModel.BusCfgData();
            }
        }

        /// <summary>
        /// Shared state for the whole class; until both are set, every member that goes through
        /// KMatrixEntities or BusCfgEntities throws NullReferenceException.
        /// </summary>
        public static IKMatrixData KMatrixData { get; set; }
        public static IBusCfgData BusCfgData { get; set; }

        public static IKMatrixEntities KMatrixEntities
        {
            get { return KMatrixData.Entities; }
        }
        public static IBusCfgEntities BusCfgEntities
        {
            get { return BusCfgData.Entities; }
        }

        private static IBusDataAccessSupporter bdasIntern { get; set; }

        /// <summary>
        /// Used to fill IncorrectEntityTypeException arguments and to compare a port's id with a
        /// port membership's HilPortID.
        /// </summary>
        private static IDataAccessor<string> BusCfgIdAccessor
        {
            get { return BusCfgEntities.Element.Data.Id; }
        }

        private static IDataAccessor<string> BusCfgEntityTypeNameAccessor
        {
            get { return BusCfgEntities.Element.Data.EntityTypeName; }
        }

        private static IDataAccessor<string> KMatrixIdAccessor
        {
            get { return KMatrixEntities.Element.Data.Id; }
        }

        private static IDataAccessor<string> KMatrixEntityTypeNameAccessor
        {
            get { return KMatrixEntities.Element.Data.EntityTypeName; }
        }

        /// <summary>
        /// Read by GetEcuShortNameByMembership to turn resolved KMatrix ECUs into short names.
        /// </summary>
        private static IDataAccessor<string> KMatrixShortNameAccessor
        {
            get { return KMatrixEntities.Element.Data.ShortName; }
        }


        /// <summary>
        /// Returns true when an enabled ECU membership on one of the controller's ports carries an
        /// id that also appears in the controller's own membership set. Example: controller ids {3,
        /// 5}; an in-port's ECU membership with RxCCMembership 5 and ECUDisableMode Enabled gives
        /// true for RX; the same membership in mode NoDisable gives false.
        /// </summary>
        public static bool ControllerIsUsedForMembershipOperation(IObjectBase controller, EMembershipDirection eMembershipDirection)
        {
            // This overload always uses EMembershipDirection.ALL, so the direction argument does
            // not narrow the set of ids compared against.
            IEnumerable<int> membershipIds = GetMembershipIdsByController(controller);

            // In-ports are scanned when RX or MON is requested.
            if (eMembershipDirection.HasFlag(EMembershipDirection.RX) || eMembershipDirection.HasFlag(EMembershipDirection.MON))
            {
                foreach (IObjectBase inPort in BusCfgEntities.CommunicationController.Relations.IsParentOfBusCfgInPort.Children(controller))       // InPorts
                {
                    foreach (IObjectBase ecuMembership in BusCfgEntities.AbstractPort.Relations.IsChildOfBusCfgECUMembership.Children(inPort))    // InPort Attached Memberships
                    {
                        EECUDisableMode? ecuDisableMode =
                            BusCfgEntities.ECUMembership.Data.ECUDisableMode.GetValue(ecuMembership);
                        // Both ids can be collected, so under RX and MON together a membership
                        // matches through either its monitoring id or its RX id.
                        ICollection<int?> ecuMembershipIds = new List<int?>();

                        if (eMembershipDirection.HasFlag(EMembershipDirection.MON))
                            ecuMembershipIds.Add(BusCfgEntities.ECUMembership.Data.MonitoringCCMembership.GetValue(ecuMembership));
                        if (eMembershipDirection.HasFlag(EMembershipDirection.RX))
                            ecuMembershipIds.Add(BusCfgEntities.ECUMembership.Data.RxCCMembership.GetValue(ecuMembership));

                        // A missing membership id, -1 or 0 marks "no membership" and must never
                        // count as a match, so all three are dropped before comparing.
                        ecuMembershipIds = ecuMembershipIds.Except(new int?[] { null, -1, 0 }).ToList();
                        // The int loop variable converts from int?, which cannot fail here because
                        // Except has already removed null.
                        foreach (int portMembershipId in ecuMembershipIds)
                        {
                            // A null disable mode never matches; only an explicit Enabled value
                            // counts.
                            if (membershipIds.Contains(portMembershipId) && ecuDisableMode.HasValue &&
                            ecuDisableMode.Value.Equals(EECUDisableMode.Enabled))
                                return true;
                        }
                    }
                }
            }

            // Out-ports are scanned whatever direction is passed, including RX-only or MON-only
            // requests.
            foreach (IObjectBase outPort in BusCfgEntities.CommunicationController.Relations.IsParentOfBusCfgOutPort.Children(controller))      // OutPorts
            {
                foreach (IObjectBase ecuMembership in BusCfgEntities.AbstractPort.Relations.IsChildOfBusCfgECUMembership.Children(outPort))    // OutPort Attached Memberships
                {

                    EECUDisableMode? ecuDisableMode = BusCfgEntities.ECUMembership.Data.ECUDisableMode.GetValue(ecuMembership);
                    int? txMembershipId = BusCfgEntities.ECUMembership.Data.TxCCMembership.GetValue(ecuMembership);

                    // The "> 0" test runs before the cast, so a missing TxCCMembership, 0 and
                    // negative ids never match.
                    if (txMembershipId > 0 && membershipIds.Contains((int)txMembershipId) &&
                        ecuDisableMode.HasValue && ecuDisableMode.Value.Equals(EECUDisableMode.Enabled))
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Same check across every direction.
        /// </summary>
        public static bool ControllerIsUsedForMembershipOperation(IObjectBase controller)
        {
            return ControllerIsUsedForMembershipOperation(controller, EMembershipDirection.ALL);
        }



        /// <summary>
        /// Count enumerates every top-level channel; two or more channels give true, one or none
        /// give false.
        /// </summary>
        public static bool MoreThanOneChannelIsUsed(IKMatrixData ecuNetworkData)
        {
            if (ecuNetworkData == null)
                throw new ArgumentNullException();

            if (ecuNetworkData.Entities.Channel.TopNodes.Count() > 1)
                return true;
            else
                return false;
        }

        
        /// <summary>
        /// Stops at the first top-level channel named 'B'. A channel with no name makes .Value
        /// throw InvalidOperationException.
        /// </summary>
        public static bool IsChannelB_Used(IKMatrixData ecuNetworkData)
        {
            if (ecuNetworkData == null) throw new ArgumentNullException();

            IKMatrixChannel kmatrixChannel = ecuNetworkData.Entities.Channel;
            foreach (IObjectBase cluster in ecuNetworkData.Entities.Channel.TopNodes)
            {
                if(kmatrixChannel.Data.FlexRayChannelName.GetValue(cluster).Value.Equals('B'))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Only the first ECU top node is inspected. First throws when there is no ECU, and .Value
        /// throws when its BoardType is unset; the result is true only for FRGateway.
        /// </summary>
        public static bool SmartHILHardwareSelected(IBusCfgData torneTecNodeData)
        {
            if (torneTecNodeData == null)
                throw new ArgumentNullException();

            IBusCfgECU ecu = torneTecNodeData.Entities.ECU;
            IObjectBase ecuElement = ecu.TopNodes.First();
            ESupportedBoardType boardType = ecu.Data.BoardType.GetValue(ecuElement).Value;
            return boardType == ESupportedBoardType.FRGateway;
        }

        /// <summary>
        /// Reads the static BusCfgData rather than an argument; true when at least one
        /// communication task is related to the port.
        /// </summary>
        public static bool IsConnectedWithTask(IObjectBase hilPort)
        {
            return BusCfgData.Entities.AbstractPort.Relations.IsChildOfBusCfgCommunicationTask.Children(hilPort).Any();
        }

        /// <summary>
        /// For a nullable T such as int? this is true only when a value is set; for a non-nullable
        /// value type the comparison is always true.
        /// </summary>
        public static bool ParameterIsNotNull<T>(IObjectBase element, IDataAccessor<T> dataAccessor)
        {
            return dataAccessor.GetValue(element) != null;
        }

        /// <summary>
        /// True as soon as one transmission mode declaration exists at top level.
        /// </summary>
        public static bool ComClusterHasTransmissionModes(IKMatrixEntities kMatrixEntities)
        {
            return kMatrixEntities.TransmissionModeDeclaration.TopNodes.Any();
        }

        /// <summary>
        /// Returns an empty string unless the project is prepared for multiple busses on the CN and
        /// has a nonzero ConfigurationId. Example: flag true and ConfigurationId 3 give "_c3"; flag
        /// false, id unset or id 0 give "". The settings element comes from the argument, but its
        /// values are read through the static BusCfgEntities accessors.
        /// </summary>
        public static string GetConfigIdAsVariablePostfix(IBusCfgData torneTecNodeData)
        {
            string configPostfix = String.Empty;

            // First throws when there are no project settings.
            IObjectBase projectSettingsElement = torneTecNodeData.Entities.ProjectSettings.TopNodes.First();

          bool? isPrepared4MultipleBussesOnCN = BusCfgEntities.ProjectSettings.Data.PreparedForMultipleBussesOnCN.GetValue(projectSettingsElement);
          if (isPrepared4MultipleBussesOnCN.HasValue && isPrepared4MultipleBussesOnCN.Value)
          {
              uint? configID = BusCfgEntities.ProjectSettings.Data.ConfigurationId.GetValue(projectSettingsElement);
              if (configID.HasValue)
              {
                  // A ConfigurationId of 0 is treated like an unset id and adds no postfix.
                  if (configID != 0)
                  {
                      configPostfix = "_c" + configID;
                  }
              }
          }

            return configPostfix;
        }

        /// <summary>
        /// Resolves the element to its LPDU and reports that LPDU's CommonTXBufferMode, with an
        /// unset value read as false. A signal instance goes through its first frame to that
        /// frame's first LPDU, a frame goes to its first LPDU, and an LPDU is used as is. Any other
        /// entity type throws IncorrectEntityTypeException, and First throws when a required
        /// relation is empty.
        /// </summary>
        public static bool GetCommonBufferModeFrom(IObjectBase hilComElement)
        {
            if (hilComElement == null)
                throw new ArgumentNullException();

            if (AtLeastOneInterfaceCanHandleEntity(
                    new IAbstractBusEntity[]{
                        BusCfgEntities.SignalInstance,
                        BusCfgEntities.Frame,
                        BusCfgEntities.LPDU },
                    hilComElement))
            {
                IObjectBase lpdu;
                if (BusCfgEntities.SignalInstance.CanHandleEntity(hilComElement))
                {
                    // Two hops: signal instance to its first parent frame, then that frame to its
                    // first parent LPDU.
                    lpdu = BusCfgEntities.Frame.Relations.IsChildOfBusCfgLPDU.Children(BusCfgEntities.SignalInstance.Relations.IsChildOfBusCfgFrame.Children(hilComElement).First()).First();
                }
                else if (BusCfgEntities.Frame.CanHandleEntity(hilComElement))
                {
                    lpdu = BusCfgEntities.Frame.Relations.IsChildOfBusCfgLPDU.Children(hilComElement).First();
                }
                else // BusCfgEntities.LPDU is the case
                {
                    lpdu = hilComElement;
                }

                bool? isCommonTxBufferEnabled = BusCfgEntities.LPDU.Data.CommonTXBufferMode.GetValue(lpdu);

                return isCommonTxBufferEnabled.HasValue ? isCommonTxBufferEnabled.Value : false;
            }
            throw new IncorrectEntityTypeException(BusCfgIdAccessor.GetValue(hilComElement), BusCfgEntityTypeNameAccessor.GetValue(hilComElement));
        }

        /// <summary>
        /// An IObjectBase value is returned only when T is exactly IObjectBase; otherwise it throws
        /// InvalidCastException. A null value yields default(T), which is null because T is a
        /// class. Any other value goes through Convert.ChangeType with the en-US culture, so for
        /// example the int 42 with T = string becomes "42", and decimals use '.' whatever the
        /// current culture is.
        /// </summary>
        public static T GetParameterValue<T, Z>(IObjectBase element, IDataAccessor<Z> dataAccessor) where T : class
        {
            IFormatProvider culture = CultureInfo.GetCultureInfo("en-US");
            T returnValue = default(T);
            object obj = dataAccessor.GetValue(element);

            if (obj is IObjectBase)
            {
                if (typeof(T).Equals(typeof(IObjectBase)))
                    return (T)obj;
                else
                    throw new InvalidCastException("Can't convert IObjectBase to" + typeof(T));
            }
            // The accessor is read a second time here rather than reusing obj.
            if (obj != null)
                returnValue = (T)Convert.ChangeType(dataAccessor.GetValue(element), typeof(T), culture);

            return returnValue;
        }
        /// <summary>
        /// Shortcut for when the stored type and the requested type are the same.
        /// </summary>
        public static T GetParameterValue<T>(IObjectBase element, IDataAccessor<T> dataAccessor) where T : class
        {
            return GetParameterValue<T, T>(element, dataAccessor);
        }

        /// <summary>
        /// Maps a bus-config port, signal instance, frame or LPDU to the name of its KMatrix
        /// channel, for example 'A' becomes "A". Non-port elements first go to their connected
        /// bus-config port. The port is then crossed over to its first KMatrix port and that port's
        /// first channel.
        /// </summary>
        public static string GetFlexRayChannelNameOf(IObjectBase hilComElement)
        {
            if (hilComElement == null)
                throw new ArgumentNullException();

            if (AtLeastOneInterfaceCanHandleEntity(
                new IAbstractBusEntity[]{
                    BusCfgEntities.AbstractPort,
                    BusCfgEntities.SignalInstance, 
                    BusCfgEntities.Frame, 
                    BusCfgEntities.LPDU }, 
                hilComElement))
            {
                IObjectBase hilPort;
                if (BusCfgEntities.SignalInstance.CanHandleEntity(hilComElement) ||
                    BusCfgEntities.Frame.CanHandleEntity(hilComElement) ||
                    BusCfgEntities.LPDU.CanHandleEntity(hilComElement))
                {
                    // GetConnectedHilPort returns null for an element with no port, and that null
                    // is then passed on to the KMatrix relation.
                    hilPort = GetConnectedHilPort(hilComElement);
                }
                else
                {
                    hilPort = hilComElement;
                }
                // Crosses models: the KMatrix relation is queried with a bus-config port to find
                // its KMatrix counterpart. First throws if there is none.
                IObjectBase kmatrixPort = KMatrixEntities.AbstractPort.Relations.IsParentOfKMatrixAbstractPort.Children(hilPort).First();
                IObjectBase channel = KMatrixEntities.AbstractPort.Relations.IsChildOfKMatrixChannel.Children(kmatrixPort).First();
                return KMatrixEntities.Channel.Data.FlexRayChannelName.GetValue(channel).Value.ToString();
            }
            throw new IncorrectEntityTypeException(BusCfgIdAccessor.GetValue(hilComElement), BusCfgEntityTypeNameAccessor.GetValue(hilComElement));
        }

        /// <summary>
        /// Builds the channel suffix for a signal instance, LPDU or frame, and only in a
        /// dual-channel cluster; otherwise it returns "". The element is mapped to its KMatrix
        /// counterpart through the matching ECU...Ref relation, and the cluster is checked on that
        /// counterpart. direction is compared as an int with the numeric value of
        /// EMembershipDirection.TX.
        /// </summary>
        public static string GetFlexRayChannelPostfix(IObjectBase hilElement, int direction)
        {
            string postfix = string.Empty;

            IObjectBase kmatrixElement;
            if (BusCfgEntities.SignalInstance.CanHandleEntity(hilElement))
            {
                kmatrixElement =
                    BusCfgEntities.SignalInstance.Relations.ECUSignalInstanceRef.Children(hilElement).First();
            }
            else if (BusCfgEntities.LPDU.CanHandleEntity(hilElement))
            {
                kmatrixElement = BusCfgEntities.LPDU.Relations.ECULPDURef.Children(hilElement).First();
            }
            else if (BusCfgEntities.Frame.CanHandleEntity(hilElement))
            {
                kmatrixElement = BusCfgEntities.Frame.Relations.ECUFrameRef.Children(hilElement).First();
            }
            else
            {
                throw new IncorrectEntityTypeException(BusCfgIdAccessor.GetValue(hilElement), BusCfgEntityTypeNameAccessor.GetValue(hilElement));
            }

            // The dual-channel test needs the KMatrix element, while the buffer mode and channel
            // name below are read from the bus-config element.
            bool inDualChannelSystem = IsInDualChannelSystem(kmatrixElement);

            if (inDualChannelSystem)
            {
                StringBuilder sb = new StringBuilder();
                // Only the TX direction with common TX buffer mode gets the shared "_chAB" suffix;
                // every other case names the element's own channel, e.g. "_chA" or "_chB".
                if (GetCommonBufferModeFrom(hilElement) && direction == (int)EMembershipDirection.TX)
                {
                    sb.Append("_chAB");
                }
                else
                {
                    sb.Append("_ch");
                    sb.Append(GetFlexRayChannelNameOf(hilElement));
                }

                postfix = sb.ToString();
            }
            return postfix;
        }

        /// <summary>
        /// Throws unless the element is a KMatrix signal. For each of the signal's instances it
        /// collects the ECUs owning out-ports on the requested channel, with duplicates removed.
        /// The result is deferred, so the relations and the static entities are read when the
        /// caller enumerates it. The channel name is matched character by character, so "AB"
        /// accepts ports on either A or B.
        /// </summary>
        public static IEnumerable<IObjectBase> GetSendingEcusOfKmatrixSignal(IObjectBase kmatrixSignal, bool ignoreVariantSignals, string flexRayChannelName)
        {
            if (!KMatrixEntities.Signal.CanHandleEntity(kmatrixSignal))
                throw new IncorrectEntityTypeException(KMatrixEntities.Element.Data.Id.GetValue(kmatrixSignal), KMatrixEntities.Element.Data.EntityTypeName.GetValue(kmatrixSignal));

            IEnumerable<IObjectBase> kmatrixSignalInstances = KMatrixEntities.Signal.Relations.IsParentOfKMatrixSignalInstance.Children(kmatrixSignal);
            IEnumerable<IObjectBase> sendingEcusOfKmatrixSignal = kmatrixSignalInstances.SelectMany(el => GetSendingEcuOfKmatrixSignalInstance(el, ignoreVariantSignals, flexRayChannelName)).Distinct();
            
            return sendingEcusOfKmatrixSignal;
        }

        /// <summary>
        /// Yields nothing for a variant instance when variants are ignored; otherwise it yields the
        /// ECUs of every qualifying out-port.
        /// </summary>
        private static IEnumerable<IObjectBase> GetSendingEcuOfKmatrixSignalInstance(IObjectBase kmatrixSignalInstance, bool ignoreVariantSignals, string flexRayChannelName)
        {
            // An unset IsVariant counts as not variant.
            bool? isVariant = KMatrixEntities.SignalInstance.Data.IsVariant.GetValue(kmatrixSignalInstance);
            if (ignoreVariantSignals && isVariant == true)
                return Enumerable.Empty<IObjectBase>();

            // Only the out-ports on the requested channel send the signal instance.
            IEnumerable<IObjectBase> sendingPorts = KMatrixEntities.SignalInstance.Relations.IsChildOfKMatrixAbstractPort.Children(kmatrixSignalInstance)
                .Where(port => KMatrixEntities.OutPort.CanHandleEntity(port) && PortIsConnectedWithChannel(port, flexRayChannelName));
            // A port related to several ECUs contributes each of them; repeats across ports or
            // instances are removed by the caller's Distinct.
            return sendingPorts.SelectMany(port => KMatrixEntities.AbstractPort.Relations.IsChildOfKMatrixECU.Children(port));
        }

        /// <summary>
        /// Same as the directional overload with EMembershipDirection.ALL.
        /// </summary>
        public static IEnumerable<int> GetMembershipIdsByController(IObjectBase controller)
        {
            return GetMembershipIdsByController(controller, EMembershipDirection.ALL);
        }

        /// <summary>
        /// The TX flag adds the controller's out-ports and the RX or MON flag adds its in-ports; a
        /// combined flag value adds both. The collected ports are then handed to
        /// GetMembershipIdsOfPortSet, which applies the direction again per port.
        /// </summary>
        public static IEnumerable<int> GetMembershipIdsByController(IObjectBase controller, EMembershipDirection eMembershipDirection)
        {
            IList<IRelationAccessor> relations = new List<IRelationAccessor>();
            if (eMembershipDirection.HasFlag(EMembershipDirection.TX))
            {
                relations.Add(BusCfgEntities.CommunicationController.Relations.IsParentOfBusCfgOutPort);
            }
            if (eMembershipDirection.HasFlag(EMembershipDirection.RX) || eMembershipDirection.HasFlag(EMembershipDirection.MON))
            {
                relations.Add(BusCfgEntities.CommunicationController.Relations.IsParentOfBusCfgInPort);
            }

            List<IObjectBase> connectedHilPorts = new List<IObjectBase>();
            foreach (IRelationAccessor relation in relations)
            {
                connectedHilPorts.AddRange(relation.Children(controller));
            }
            return GetMembershipIdsOfPortSet(eMembershipDirection, connectedHilPorts);
        }

        /// <summary>
        /// Fills three sets for the membership and returns set A for EFlexRayChannelName.A, set B
        /// for B, and the combined set for any other name. A membership id of 0 or -1 gives an
        /// empty set.
        /// </summary>
        public static IEnumerable<uint> GetBufferOperatedSlotIdsByMembership(IBusCfgData torneTecNodeData, int membershipId, EMembershipDirection eMembershipDirection, EFlexRayChannelName eFlexRayChannelName)
        {
            HashSet<uint> channelA = new HashSet<uint>();
            HashSet<uint> channelB = new HashSet<uint>();
            HashSet<uint> channelAB = new HashSet<uint>();

            GetBufferOperatedSlotIdsByMembership(torneTecNodeData, membershipId, ref channelA, ref channelB, ref channelAB, eMembershipDirection);
            switch (eFlexRayChannelName)
            {
                case EFlexRayChannelName.A:
                    return channelA;
                case EFlexRayChannelName.B:
                    return channelB;
            }
            return channelAB;
        }

        /// <summary>
        /// Collects the EcuID of every ECU membership that has at least one port and whose RX, TX
        /// or monitoring id equals membershipId. The HashSet keeps each ECU id once even when it
        /// matches through several ids. Each id is then resolved in the KMatrix ECU entities and
        /// mapped to its short name. The returned list can still repeat a short name if two ECU ids
        /// share it.
        /// </summary>
        public static IEnumerable<string> GetEcuShortNameByMembership(IKMatrixData ecuNetworkData, IBusCfgData torneTecNodeData, int membershipId)
        {
            HashSet<string> correspondingEcuIds = new HashSet<string>();
            IBusCfgECUMembershipData ecuMembershipData = torneTecNodeData.Entities.ECUMembership.Data;
            IEnumerable<IObjectBase> ecuMemberships = torneTecNodeData.Entities.ECUMembership.TopNodes;
            foreach (IObjectBase ecuMembership in ecuMemberships)
            {
                IEnumerable<IObjectBase> abstractPorts = BusCfgEntities.ECUMembership.Relations.IsParentOfBusCfgAbstractPort.Children(ecuMembership);
                if (abstractPorts.Any())
                {
                    // A missing RX, TX or monitoring id matches no membership id.
                    int? rxMembership = ecuMembershipData.RxCCMembership.GetValue(ecuMembership);
                    int? txMembership = ecuMembershipData.TxCCMembership.GetValue(ecuMembership);
                    int? monMembership = ecuMembershipData.MonitoringCCMembership.GetValue(ecuMembership);
                    
                    string ecuId = ecuMembershipData.EcuID.GetValue(ecuMembership);
                    if (membershipId == rxMembership)
                    {
                        correspondingEcuIds.Add(ecuId);
                    }
                    if (membershipId == txMembership)
                    {
                        correspondingEcuIds.Add(ecuId);
                    }
                    if (membershipId == monMembership)
                    {
                        correspondingEcuIds.Add(ecuId);
                    }

                }
            }
            return correspondingEcuIds.Select(correspondingECUId => KMatrixShortNameAccessor.GetValue(ecuNetworkData.Entities.ECU.GetEntity(correspondingECUId))).ToList();
        }

        /// <summary>
        /// Merges the membership ids of every top-level controller; Union drops repeats as it goes,
        /// and no controllers give an empty sequence.
        /// </summary>
        public static IEnumerable<int> GetAllMemberships(IBusCfgData torneTecNodeData, EMembershipDirection eMembershipDirection = EMembershipDirection.ALL)
        {
            IEnumerable<IObjectBase> communicationControllers = torneTecNodeData.Entities.CommunicationController.TopNodes;
            IEnumerable<int> membershipIds = new List<int>();

            foreach (IObjectBase communicationController in communicationControllers)
            {
                // The per-controller ids are computed in this loop; only the chain of Union calls
                // is evaluated lazily.
                membershipIds = membershipIds.Union(GetMembershipIdsByController(communicationController, eMembershipDirection));
            }

            return membershipIds.Distinct();
        }


        /// <summary>
        /// Goes from a KMatrix signal instance, frame or LPDU to its first port, then the port's
        /// first channel, then that channel's cluster, and tests the cluster's channel count
        /// against 2 with HasAtLeastCountValues. Other entity types throw
        /// IncorrectEntityTypeException.
        /// </summary>
        private static bool IsInDualChannelSystem(IObjectBase ecuNetworkComElement)
        {
            IObjectBase kmatrixPort;
            if (KMatrixEntities.SignalInstance.CanHandleEntity(ecuNetworkComElement))
            {
                kmatrixPort = KMatrixEntities.SignalInstance.Relations.IsChildOfKMatrixAbstractPort.Children(ecuNetworkComElement).First();
            }
            else if (KMatrixEntities.Frame.CanHandleEntity(ecuNetworkComElement))
            {
                kmatrixPort = KMatrixEntities.Frame.Relations.IsChildOfKMatrixAbstractPort.Children(ecuNetworkComElement).First();
            }
            else if (KMatrixEntities.LPDU.CanHandleEntity(ecuNetworkComElement))
            {
                kmatrixPort = KMatrixEntities.LPDU.Relations.IsChildOfKMatrixAbstractPort.Children(ecuNetworkComElement).First();
            }
            else
            {
                throw new IncorrectEntityTypeException(KMatrixIdAccessor.GetValue(ecuNetworkComElement), KMatrixEntityTypeNameAccessor.GetValue(ecuNetworkComElement));
            }

            IObjectBase kmatrixChannel = KMatrixEntities.AbstractPort.Relations.IsChildOfKMatrixChannel.Children(kmatrixPort).First();
            IObjectBase cluster = KMatrixEntities.Channel.Relations.IsChildOfKMatrixCluster.Children(kmatrixChannel).First();
            return (KMatrixEntities.Cluster.Relations.IsParentOfKMatrixChannel.Children(cluster).HasAtLeastCountValues(2));
        }

        /// <summary>
        /// Returns the first bus-config port of a signal instance, frame or LPDU, or null when none
        /// is related; other types throw IncorrectEntityTypeException.
        /// </summary>
        private static IObjectBase GetConnectedHilPort(IObjectBase hilComElement)
        {
            if (BusCfgEntities.SignalInstance.CanHandleEntity(hilComElement))
            {
                return BusCfgEntities.SignalInstance.Relations.IsChildOfBusCfgAbstractPort.Children(hilComElement).FirstOrDefault();
            }
            else if (BusCfgEntities.Frame.CanHandleEntity(hilComElement))
            {
                return BusCfgEntities.Frame.Relations.IsChildOfBusCfgAbstractPort.Children(hilComElement).FirstOrDefault();
            }
            else if (BusCfgEntities.LPDU.CanHandleEntity(hilComElement))
            {
                return BusCfgEntities.LPDU.Relations.IsChildOfBusCfgAbstractPort.Children(hilComElement).FirstOrDefault();
            }
            else
            {
                throw new IncorrectEntityTypeException(BusCfgIdAccessor.GetValue(hilComElement), BusCfgEntityTypeNameAccessor.GetValue(hilComElement));
            }
        }

        /// <summary>
        /// Gathers membership ids from the ECU memberships of each port according to its kind and
        /// flags. On an in-port, IsMonitored with MON adds the monitoring id and IsSimulated with
        /// RX adds the RX id. On a simulated out-port with TX, a port membership whose HilPortID
        /// equals the port id supplies the id; without one, the ECU membership's TX id is used.
        /// Ports that are neither in- nor out-ports add nothing. An unset IsMonitored or
        /// IsSimulated makes .Value throw.
        /// </summary>
        private static IEnumerable<int> GetMembershipIdsOfPortSet(EMembershipDirection eMembershipDirection, IEnumerable<IObjectBase> connectedHilPorts)
        {
            HashSet<int> membershipIds = new HashSet<int>();

            foreach (IObjectBase port in connectedHilPorts)
            {
                foreach (IObjectBase ecuMembership in BusCfgEntities.AbstractPort.Relations.IsChildOfBusCfgECUMembership.Children(port))
                {
                    if (BusCfgEntities.InPort.CanHandleEntity(port))
                    {
                        bool? isMonitored = BusCfgEntities.AbstractPort.Data.IsMonitored.GetValue(port);
                        if (isMonitored.Value && eMembershipDirection.HasFlag(EMembershipDirection.MON))
                        {
                            ExtractMembershipIds(ref membershipIds, ecuMembership, BusCfgEntities.ECUMembership.Data.MonitoringCCMembership);
                        }

                        bool? isSimulated = BusCfgEntities.AbstractPort.Data.IsSimulated.GetValue(port);
                        if (isSimulated.Value && eMembershipDirection.HasFlag(EMembershipDirection.RX))
                        {
                            ExtractMembershipIds(ref membershipIds, ecuMembership, BusCfgEntities.ECUMembership.Data.RxCCMembership);
                        }
                    }
                    else if (BusCfgEntities.OutPort.CanHandleEntity(port))
                    {
                        bool isSimulated = BusCfgEntities.OutPort.Data.IsSimulated.GetValue(port).Value;
                        if (isSimulated && eMembershipDirection.HasFlag(EMembershipDirection.TX))
                        {
                            IEnumerable<IObjectBase> portMemberships =
                                BusCfgEntities.ECUMembership.Relations.IsParentOfBusCfgPortMembership.Children(ecuMembership);

                            IObjectBase portMembership =
                                    portMemberships.SingleOrDefault(x => BusCfgEntities.PortMembership.Data.HilPortID.GetValue(x).Equals(BusCfgIdAccessor.GetValue(port))
                                        );

                            if (portMembership != null)
                            {
                                int membershipId = BusCfgEntities.PortMembership.Data.Membership.GetValue(portMembership).Value;
                                if (!membershipIds.Contains(membershipId))
                                    membershipIds.Add(membershipId);
                            }
                            else
                            {
                                ExtractMembershipIds(ref membershipIds, ecuMembership, BusCfgEntities.ECUMembership.Data.TxCCMembership);
                            }
                        }
                    }
                }
            }

            return membershipIds;
        }

        /// <summary>
        /// Adds the id only when it is set; 0 and -1 are added like any other value.
        /// </summary>
        private static void ExtractMembershipIds(ref HashSet<int> membershipIds, IObjectBase ecuMembership, IDataAccessor<int?> membershipAcc)
        {
            int? memId = membershipAcc.GetValue(ecuMembership);
            if (memId.HasValue)
            {
                membershipIds.Add(memId.Value);
            }
        }

        /// <summary>
        /// Fills the three slot-id sets from ECU memberships whose disable mode is NoDisable and
        /// whose TX, RX or monitoring id equals membershipId. 0 and -1 are rejected up front, which
        /// also keeps the -1 fallback below from ever matching.
        /// </summary>
        private static void GetBufferOperatedSlotIdsByMembership(IBusCfgData torneTecNodeData, int membershipId, ref HashSet<uint> channelA, ref HashSet<uint> channelB, ref HashSet<uint> channelAB, EMembershipDirection eMembershipDirection)
        {
            if (membershipId == 0 || membershipId == -1)
                return;

            IBusCfgECUMembershipData ecuMembershipData = BusCfgEntities.ECUMembership.Data;
            IEnumerable<IObjectBase> ecuMemberships = torneTecNodeData.Entities.ECUMembership.TopNodes;

            foreach (IObjectBase ecuMembership in ecuMemberships)
            {
                EECUDisableMode? ecuDisableMode = ecuMembershipData.ECUDisableMode.GetValue(ecuMembership);
                if (ecuDisableMode.HasValue && ecuDisableMode.Equals(EECUDisableMode.NoDisable))
                {
                    // An unset id becomes -1, and since membershipId is never -1 at this point, an
                    // unset id cannot match.
                    int txMembership = ecuMembershipData.TxCCMembership.GetValue(ecuMembership) ?? -1;
                    int rxMembership = ecuMembershipData.RxCCMembership.GetValue(ecuMembership) ?? -1;
                    int monMembership = ecuMembershipData.MonitoringCCMembership.GetValue(ecuMembership) ?? -1;

                    bool isTxMembership = (txMembership == membershipId);
                    bool isRxMembership = (rxMembership == membershipId);
                    bool isMonMembership = (monMembership == membershipId);

                    if (isTxMembership && eMembershipDirection.HasFlag(EMembershipDirection.TX))
                    {
                        IEnumerable<IObjectBase> outPorts = BusCfgEntities.ECUMembership.Relations.IsParentOfBusCfgOutPort.Children(ecuMembership);
                        foreach (IObjectBase hilPort in outPorts)
                        {
                            IEnumerable<IObjectBase> portMemberships =
                                BusCfgEntities.ECUMembership.Relations.IsParentOfBusCfgPortMembership.Children(ecuMembership);

                            // Out-ports with their own port membership entry are left out,
                            // matching GetMembershipIdsOfPortSet, where such a port takes its id
                            // from that entry instead of TxCCMembership.
                            if (!portMemberships.Any(x => BusCfgEntities.PortMembership.Data.HilPortID.GetValue(x).Equals(BusCfgIdAccessor.GetValue(hilPort))))
                            {
                                InsertSlotIds(hilPort, channelA, channelB, channelAB);
                            }
                        }
                    }
                    if (isRxMembership || isMonMembership)
                    {
                        IEnumerable<IObjectBase> inPorts = BusCfgEntities.ECUMembership.Relations.IsParentOfBusCfgInPort.Children(ecuMembership);
                        foreach (IObjectBase hilPort in inPorts)
                        {
                            // This is an equality test: when the membership matches only by RX id,
                            // an in-port with IsMonitored false also passes it under MON. Repeated
                            // inserts are absorbed by the sets.
                            if (isMonMembership == BusCfgEntities.AbstractPort.Data.IsMonitored.GetValue(hilPort).Value && eMembershipDirection.HasFlag(EMembershipDirection.MON))
                            {
                                InsertSlotIds(hilPort, channelA, channelB, channelAB);
                            }
                            if (isRxMembership == BusCfgEntities.AbstractPort.Data.IsSimulated.GetValue(hilPort).Value && eMembershipDirection.HasFlag(EMembershipDirection.RX))
                            {
                                InsertSlotIds(hilPort, channelA, channelB, channelAB);
                            }
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Every slot id of the port goes into the combined set and into set A when the port's
        /// channel name is "A"; any other name goes to set B. The cast to uint is unchecked by
        /// default, so a negative slot id such as -1 would become 4294967295.
        /// </summary>
        private static void InsertSlotIds(IObjectBase hilPort, HashSet<uint> channelA, HashSet<uint> channelB, HashSet<uint> channelAB)
        {
            IEnumerable<int> slotIds = GetBufferSlotIdOfHilPort(hilPort);
            foreach (int slotId in slotIds)
            {
                uint unsignedSlotId = (uint)slotId;
                HashSet<uint> channel = GetFlexRayChannelNameOf(hilPort).Equals("A") ? channelA : channelB;
                channel.Add(unsignedSlotId);
                channelAB.Add(unsignedSlotId);
            }
        }

        /// <summary>
        /// Takes the port's first frame (First throws when there is none) and returns the distinct
        /// slot ids of all CC buffers related to that frame. An unset SlotId makes .Value throw.
        /// </summary>
        private static IEnumerable<int> GetBufferSlotIdOfHilPort(IObjectBase hilPort)
        {
            HashSet<int> slotIds = new HashSet<int>();

            IObjectBase ecuFrame = BusCfgEntities.AbstractPort.Relations.IsParentOfBusCfgFrame.Children(hilPort).First();
            IEnumerable<IObjectBase> ccBuffers = BusCfgEntities.Frame.Relations.IsChildOfBusCfgCCBuffer.Children(ecuFrame);
            foreach (IObjectBase ccBuffer in ccBuffers)
            {
                int slotId = BusCfgEntities.CCBuffer.Data.SlotId.GetValue(ccBuffer).Value;
                slotIds.Add(slotId);
            }
            return slotIds;
        }

        /// <summary>
        /// True when any of the given entity interfaces accepts the element; an empty list gives
        /// false.
        /// </summary>
        private static bool AtLeastOneInterfaceCanHandleEntity(IEnumerable<IAbstractBusEntity> bdasIfcs, IObjectBase entity)
        {
            return bdasIfcs.Any(el => el.CanHandleEntity(entity));
        }

        /// <summary>
        /// Throws unless the element is a KMatrix port. Returns true when any of its channels has a
        /// name character found in flexRayChannelName. For example "A" matches only A, "AB" matches
        /// A or B, and an empty string matches nothing. An unnamed channel makes .Value throw.
        /// </summary>
        private static bool PortIsConnectedWithChannel(IObjectBase kmatrixPort, string flexRayChannelName)
        {
            if(!KMatrixEntities.AbstractPort.CanHandleEntity(kmatrixPort))
                throw new IncorrectEntityTypeException(KMatrixEntities.Element.Data.Id.GetValue(kmatrixPort), KMatrixEntities.Element.Data.EntityTypeName.GetValue(kmatrixPort));

            IEnumerable<IObjectBase> channels = KMatrixEntities.AbstractPort.Relations.IsChildOfKMatrixChannel.Children(kmatrixPort);
            IEnumerable<char?> names = channels.Select(el => KMatrixEntities.Channel.Data.FlexRayChannelName.GetValue(el));
            char[] sollvalue = flexRayChannelName.ToCharArray();
            return names.Any(channelName => sollvalue.Contains(channelName.Value));
        }
    }
}
