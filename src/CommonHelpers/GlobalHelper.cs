/*
 * Turns an enum value into display text by reading the DescriptionAttribute on its field through
 * reflection, falling back to the member name when there is none.
 */
using System.Reflection;
using System.ComponentModel;

namespace torneTec.FlexRayMM.AbstractGenerator.CommonHelpers
{
    public static class GlobalHelper
    {
        public static string EnumToString(object enumValue)
	    {
	      FieldInfo fieldInfo = enumValue.GetType().GetField(enumValue.ToString());
          DescriptionAttribute[] attributes = (DescriptionAttribute[])fieldInfo.GetCustomAttributes(typeof(DescriptionAttribute), false);
	      return attributes.Length > 0 ? attributes[0].Description : enumValue.ToString();
	    }
    }
}
