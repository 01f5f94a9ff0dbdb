/*
 * Supplies overridable hooks that compute, format and parse CSV field values, with invariant-free
 * defaults driven by the given format provider.
 */
using System;
namespace Mivimex.Data
{
    public class CsvParser
    {
        public CsvParser()
        {
        }
        public virtual object Compute(CsvDataReader dataReader, string name)
        {
            return null;
        }
        /// <summary>
        /// A string is returned unchanged and null becomes an empty string. Other values go through
        /// Convert.ToString; for example, 1.5 with a French culture gives "1,5".
        /// </summary>
        public virtual string Format(object value, IFormatProvider provider)
        {
            if (value is string)
            {
                return (string)value;
            }
            else if (value != null)
            {
                return Convert.ToString(value, provider);
            }
            else
            {
                return "";
            }
        }
        /// <summary>
        /// Convert.ChangeType throws on text it cannot convert. For example, "" to int raises
        /// FormatException.
        /// </summary>
        public virtual object Parse(string value, Type conversionType, IFormatProvider provider)
        {
            return Convert.ChangeType(value, conversionType, provider);
        }
    }
}
