/*
 * Reads the first three characters as a whole number of hours; for example, "01230" gives 12. Any
 * failure, such as null, a short value or non-digits, yields 0 instead of an error.
 */
using System;
using Mivimex.Data;

namespace Obmevo.Data
{
    public class DurationHoursCsvParser : CsvParser
    {
        public override object Parse(string value, Type conversionType, IFormatProvider provider)
        {
            string intermediate;
            try
            {
                intermediate = value.Substring(0, 3);
                return int.Parse(intermediate);
            }
            catch (Exception)
            {
                return 0;
            }
        }
    }
}
