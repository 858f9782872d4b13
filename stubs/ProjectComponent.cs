// Stand-in for the host tool's project component interface: only the members that the library
// implements.
using System;
using System.Reflection;

namespace torneTec.FlexRayMM.ProjectManager.Interfaces
{
    public interface IProjectComponent
    {
        string Id { get; }

        string Version { get; }

        void ClearDataStructure();

        object DataObject { get; set; }

        bool IsChanged { get; }

        Type GetDeserializationType(AssemblyName assemblyName, string typeName);
    }
}
