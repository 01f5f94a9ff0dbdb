/*
 * Enumerate lazily yields the value of each public static field of TEnum, cast to TEnum; for a C#
 * enum type these fields are exactly its named members.
 */
using System.Collections.Generic;
using System.Reflection;

namespace Mivimex
{
    public class EnumEx
    {
        public static IEnumerable<TEnum> Enumerate<TEnum>()
        {
            FieldInfo[] fields = typeof(TEnum).GetFields(BindingFlags.Public | BindingFlags.Static);

            foreach (FieldInfo field in fields)
            {
                yield return (TEnum)field.GetValue(field);
            }
        }
        
        public EnumEx()
        {
        }
    }
}
