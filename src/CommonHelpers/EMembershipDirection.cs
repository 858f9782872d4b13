using System;


namespace torneTec.FlexRayMM.AbstractGenerator.CommonHelpers
{
  /// <summary>
  /// possible membership directions for any TX and RX buffers in the CC driver buffer structure
  /// </summary>
  [Flags]
  public enum EMembershipDirection : byte
  {
    NONE = 0x00,
    TX   = 0x01,
    RX   = 0x02,
    MON = 0x04,
    /// <summary>
    /// All bits set, so ALL also matches bits beyond TX, RX and MON in flag tests.
    /// </summary>
    ALL = 0xff,
  }
}
