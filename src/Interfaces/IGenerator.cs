using torneTec.Bus.Common.BusDataAccessSupporter.Interfaces.FlexRayDataModel;

namespace torneTec.FlexRayMM.AbstractGenerator.Interfaces
{
    /// <summary>
    /// A code generator that the host runs over its K-matrix and bus configuration data.
    /// </summary>
    public interface IGenerator
    {
        IGeneratorSettings GetGeneratorSettings();

        void GenerateCode(IKMatrixData kMatrixData, IBusCfgData busCfgData);
    }
}
