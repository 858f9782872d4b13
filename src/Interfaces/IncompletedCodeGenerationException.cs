using System;

namespace torneTec.FlexRayMM.AbstractGenerator.Interfaces
{
    /// <summary>
    /// Aborts a generator run; the cause has been reported through the message callback before.
    /// </summary>
    public class IncompletedCodeGenerationException : Exception
    {
    }
}
