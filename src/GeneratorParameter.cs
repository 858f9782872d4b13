using System;
using torneTec.FlexRayMM.AbstractGenerator.Interfaces;
using torneTec.FlexRayMM.MessageManager.Interfaces;

namespace torneTec.FlexRayMM.AbstractGenerator
{
  /// <summary>
  /// Generator parameter
  /// </summary>
  /// 
  public class GeneratorParameter : IGeneratorParameter
  {
    #region Fields

    /// <summary>
    /// Min and Max are untyped and are not checked against Value or Type here; any range rule must
    /// be enforced by the caller.
    /// </summary>
    protected string m_Id;
    protected Object m_Value;
    protected Object m_Min;
    protected Object m_Max;
    /// <summary>
    /// Always false in this class; no member here sets it.
    /// </summary>
    protected bool m_Configured;
    protected Type m_Type;
    protected bool m_Configurable;
 
    private SendMessage m_SendMessage;

    #endregion
   
    #region Constructors

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="Id">Parameter id</param>
    /// <param name="Type">Parameter type</param>
    /// <param name="value">Parameter value</param>
    /// <param name="Configurable">Is configurable</param>
    /// <param name="SendMessage">Send message</param>
    public GeneratorParameter(string Id, Type Type, Object value, bool Configurable, 
      SendMessage SendMessage)
    {
      m_Id = Id;
      m_Type = Type;
      m_Configurable = Configurable;
      m_SendMessage = SendMessage;
      // Min and Max stay null, meaning no bounds are given.
      m_Value = value;
      m_Min = null;
      m_Max = null;
      m_Configured = false;
    }
    
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="Id">Parameter id</param>
    /// <param name="Type">Parameter type</param>
    /// <param name="Min">Minimal value</param>
    /// <param name="Max">Maximal value</param>
    /// <param name="value">Parameter value</param>
    /// <param name="Configurable">Is configurable</param>
    /// <param name="SendMessage">Send message</param>
    public GeneratorParameter(string Id, Type Type, Object Min, Object Max, Object value, bool Configurable, SendMessage SendMessage)
    {
      m_Id = Id;
      m_Type = Type;
      m_Configurable = Configurable;
      m_SendMessage = SendMessage;
      m_Min = Min; 
      m_Max = Max; 
      m_Value = value;
      m_Configured = false;
    }

    #endregion
    
    #region IGeneratorParameters Members

    /// <summary>
    /// Min value
    /// </summary>
    public Object Min
    {
      get { return m_Min; }
      set { m_Min = value; }
    }

    /// <summary>
    /// Value
    /// </summary>
    public Object Value
    {
      get { return m_Value; }
      // Accepts any object without checking it against Type or the Min/Max bounds.
      set { m_Value = value; }
    }

    /// <summary>
    /// Is configured
    /// </summary>
    public bool Configured
    {
      get { return m_Configured; }
    }

    /// <summary>
    /// Is configurable
    /// </summary>
    public bool Configurable
    {
      get { return m_Configurable; }
    }

    /// <summary>
    /// Max value
    /// </summary>
    public Object Max
    {
      get { return m_Max; }
      set { m_Max = value; }
    }

    /// <summary>
    /// Id
    /// </summary>
    public string Id
    {
      get { return m_Id; }
    }

    /// <summary>
    /// Type
    /// </summary>
    public Type Type
    {
      get { return m_Type; }
    }

    #endregion
  }
}
