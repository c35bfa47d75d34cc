/*
 * Returns the text of an enum member's DescriptionAttribute, falling back to the value's ToString
 * when there is no attribute.
 */
using System.ComponentModel;

namespace Assets.Scripts.Utilities
{
    public static class EnumExtensions
    {
        public static string GetDescription<T>(this T enumerationValue) where T : struct
        {
            // A combined flags value or an undefined number has no member with that ToString name,
            // so the result is empty and the fallback is used.
            var memberInfo = enumerationValue.GetType().GetMember(enumerationValue.ToString());
            if (memberInfo.Length > 0)
            {
                var attrs = memberInfo[0].GetCustomAttributes(typeof(DescriptionAttribute), false);
                if (attrs.Length > 0)
                {
                    return ((DescriptionAttribute)attrs[0]).Description;
                }
            }

            return enumerationValue.ToString();
        }
    }
}
