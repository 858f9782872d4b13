/*
 * Flag values naming FlexRay channel A, channel B, or both.
 */
using System;

namespace torneTec.FlexRayMM.AbstractGenerator.CommonHelpers
{
  [Flags]
  public enum EFlexRayChannelName : byte
  {
    A            = 0x01,
    B            = 0x02,
    AB           = 0xff,
  }
  
}
