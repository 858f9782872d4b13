/*
 * Abstract base for generator settings that holds four string parameters, Id, Version,
 * AbsolutePath and RelativePath, both as fields and in a dictionary keyed by parameter id. Each
 * constructor calls CreateParameters first, so the fields and dictionary exist before any value is
 * set. The serialization constructor then restores the four values that GetObjectData saved under
 * matching keys.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using torneTec.FlexRayMM.MessageManager.Interfaces;
using torneTec.FlexRayMM.AbstractGenerator.Interfaces;

namespace torneTec.FlexRayMM.AbstractGenerator
{
  [Serializable]
  public abstract class GeneratorSettings : IGeneratorSettings, ISerializable
  {
    protected IGeneratorParameter m_Id;
    protected IGeneratorParameter m_Version;
    protected IGeneratorParameter m_AbsolutePath;
    protected IGeneratorParameter m_RelativePath;
    protected SendMessage m_SendMessage;

    public IDictionary<string, IGeneratorParameter> m_GeneratorParametersCollection;
    
    public GeneratorSettings(SendMessage sendMessage) 
    {
      m_SendMessage = sendMessage;
      this.CreateParameters();
    }

    /// <summary>
    /// This constructor does not set m_SendMessage, so the parameters it creates receive a null
    /// delegate.
    /// </summary>
    public GeneratorSettings(SerializationInfo info, StreamingContext context)
    {
      this.CreateParameters();

      // Keys must match those written by GetObjectData, and each value is cast to string.
      this.m_Id.Value = (string)info.GetValue("m_Id", typeof(string));
      this.m_Version.Value = (string)info.GetValue("m_Version", typeof(string));
      this.m_AbsolutePath.Value = (string)info.GetValue("m_AbsolutePath", typeof(string));
      this.m_RelativePath.Value = (string)info.GetValue("m_RelativePath", typeof(string));
    }

    protected void CreateParameters()
    {
      // Replaces the dictionary, so calling this again discards any parameters registered earlier.
      this.m_GeneratorParametersCollection = new Dictionary<string, IGeneratorParameter>();
      this.m_Id = new GeneratorParameter("Id", typeof(string), "", true, this.m_SendMessage);
      // Dictionary.Add throws ArgumentException on a duplicate id.
      this.m_GeneratorParametersCollection.Add(m_Id.Id, m_Id);
      this.m_Version = new GeneratorParameter("Version", typeof(string), "", true, this.m_SendMessage);
      this.m_GeneratorParametersCollection.Add(m_Version.Id, m_Version);
      this.m_AbsolutePath = new GeneratorParameter("AbsolutePath", typeof(string), "", true, this.m_SendMessage);
      this.m_GeneratorParametersCollection.Add(m_AbsolutePath.Id, m_AbsolutePath);
      this.m_RelativePath = new GeneratorParameter("RelativePath", typeof(string), "", true, this.m_SendMessage);
      this.m_GeneratorParametersCollection.Add(m_RelativePath.Id, m_RelativePath);
    }

    public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      info.AddValue("m_Id", m_Id.Value);
      info.AddValue("m_Version", m_Version.Value);
      info.AddValue("m_AbsolutePath", m_AbsolutePath.Value);
      info.AddValue("m_RelativePath", m_RelativePath.Value);
    }

    #region IGeneratorSettings Members

    public IDictionary<string, IGeneratorParameter> GetParameters()
    {
      return this.m_GeneratorParametersCollection; 
    }

    public IGeneratorParameter GetParameter(string ParameterId)
    {
      IGeneratorParameter parameter;
      // ContainsKey makes an unknown id return null instead of throwing KeyNotFoundException.
      if (this.m_GeneratorParametersCollection.ContainsKey(ParameterId))
        parameter = this.m_GeneratorParametersCollection[ParameterId];
      else 
        parameter = null;
      return parameter;
    }

    #endregion
  }
}
