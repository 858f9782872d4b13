using System.Collections.Generic;

namespace torneTec.FlexRayMM.AbstractGenerator.Interfaces
{
    /// <summary>
    /// The parameters of a generator, by id.
    /// </summary>
    public interface IGeneratorSettings
    {
        IDictionary<string, IGeneratorParameter> GetParameters();

        IGeneratorParameter GetParameter(string ParameterId);
    }
}
