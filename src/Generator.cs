/*
 * Serves as the base for code generators that also act as project components. The constructor sets
 * up a code file creator with the message callback; settings arrive only through the DataObject
 * setter. GenerateCode stores the data model and bus configuration in protected fields for derived
 * classes. Id and Version read their values from those settings, and DeleteFile reports its
 * outcome through the message callback.
 */
using System;
using torneTec.FlexRayMM.AbstractGenerator.Interfaces;
using torneTec.FlexRayMM.AbstractGenerator.CodeFileCreator;
using torneTec.FlexRayMM.ProjectManager.Interfaces;
using System.IO;
using torneTec.FlexRayMM.MessageManager.Interfaces;
using torneTec.Bus.Common.BusDataAccessSupporter.Interfaces.FlexRayDataModel;
using System.Resources;
using System.Reflection;


namespace torneTec.FlexRayMM.AbstractGenerator
{
    public abstract class Generator : IGenerator, IProjectComponent
    {
        #region Protected members

        protected ICodeFileCreator m_CodeFileCreator;
        protected SendMessage m_SendMessage;
        protected IGeneratorSettings m_GeneratorSettings;
        protected IKMatrixData kmatrixData;
        protected IBusCfgData busCfgData;

        #endregion

        #region Constructor

        protected Generator(SendMessage sendMessage)
        {
            m_SendMessage = sendMessage;
            m_CodeFileCreator = new CodeFileCreator.CodeFileCreator(sendMessage);
        }
        #endregion

        #region IGenerator

        public IGeneratorSettings GetGeneratorSettings()
        {
            return m_GeneratorSettings;
        }

        #endregion

        #region IGenerator Members

        public virtual void GenerateCode(IKMatrixData kMatrixData, IBusCfgData busCfgData)
        {
            // The base does nothing else; an override that calls it gets both inputs into the
            // protected fields for its own code.
            this.kmatrixData = kMatrixData;
            this.busCfgData = busCfgData;
        }

        #endregion

        #region IProjectComponent Members

        public string Id
        {
            get
            {
                // Needs DataObject to have been set first, since m_GeneratorSettings starts as
                // null; the parameter's value is returned as text.
                return m_GeneratorSettings.GetParameter("Id").Value.ToString();
            }
        }

        public string Version
        {
            get
            {
                return m_GeneratorSettings.GetParameter("Version").Value.ToString();
            }
        }

        public virtual void ClearDataStructure()
        {

        }

        public object DataObject
        {
            get
            {
                return m_GeneratorSettings;
            }
            set
            {
                // A value that is not IGeneratorSettings makes the cast throw
                // InvalidCastException; null is accepted.
                m_GeneratorSettings = (IGeneratorSettings)value;
            }
        }

        public bool IsChanged
        {
            get
            {
                // Always reports no unsaved changes, whatever the settings hold.
                return false;
            }

        }

        #endregion

        #region Protected methods

        protected void DeleteFile(string filePath)
        {
            // A file that does not exist is skipped with no message.
            if (File.Exists(filePath))
            {
                try
                {
                    File.Delete(filePath);
                }
                catch (Exception ex)
                {
                    m_SendMessage(MessageIDList.IDMSG_GENERALERROR, MessagePriority.Normal, this,
                        new string[] { ex.Message });
                    // The failure is first reported with the exception text, then generation is
                    // aborted with a new exception that does not carry the original one.
                    throw new IncompletedCodeGenerationException();
                }
                m_SendMessage(MessageIDList.IDMSG_DELETEDFILE, MessagePriority.Information, this,
                    new string[] { filePath });
            }
        }
        #endregion

        #region IProjectComponent Members


        public Type GetDeserializationType(AssemblyName assemblyName, string typeName)
        {
            return null;
        }

        #endregion
    }
}
