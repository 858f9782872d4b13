using System;

namespace torneTec.FlexRayMM.AbstractGenerator.Interfaces
{
    /// <summary>
    /// One generator parameter: its value, type and optional bounds.
    /// </summary>
    public interface IGeneratorParameter
    {
        Object Min { get; set; }

        Object Value { get; set; }

        bool Configured { get; }

        bool Configurable { get; }

        Object Max { get; set; }

        string Id { get; }

        Type Type { get; }
    }
}
