/*
 * Gives the library's Generator and GeneratorSettings concrete subclasses that the tests can
 * construct. TestGenerator passes its message callback to the base and exposes the protected code
 * file creator, the stored KMatrix and bus configuration data, and DeleteFile.
 */
using System;
using System.Runtime.Serialization;
using torneTec.Bus.Common.BusDataAccessSupporter.Interfaces.FlexRayDataModel;
using torneTec.FlexRayMM.AbstractGenerator;
using torneTec.FlexRayMM.AbstractGenerator.Interfaces;
using torneTec.FlexRayMM.MessageManager.Interfaces;

namespace AbstractGenerator.Tests
{
    /// <summary>
    /// The library's caller: a concrete generator that opens its protected parts to the tests.
    /// </summary>
    public class TestGenerator : Generator
    {
        public TestGenerator(SendMessage sendMessage) : base(sendMessage)
        {
        }

        public ICodeFileCreator Files => m_CodeFileCreator;
        public IKMatrixData KMatrix => kmatrixData;
        public IBusCfgData BusCfg => busCfgData;

        public void Delete(string filePath) => DeleteFile(filePath);
    }

    [Serializable]
    public class TestSettings : GeneratorSettings
    {
        public TestSettings(SendMessage sendMessage) : base(sendMessage)
        {
        }

        /// <summary>
        /// Passes the serialization arguments straight to the base, which the deserialization round
        /// trip in the tests goes through.
        /// </summary>
        protected TestSettings(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
