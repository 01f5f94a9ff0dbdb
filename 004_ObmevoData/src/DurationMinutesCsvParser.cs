/*
 * Reads everything after the third character as minutes; for example, "01230" gives 30. A value of
 * three characters or fewer, null, or non-digits yields 0 instead of an error.
 */
using System;
using Mivimex.Data;

namespace Obmevo.Data
{
    public class DurationMinutesCsvParser : CsvParser
    {
        public override object Parse(string value, Type conversionType, IFormatProvider provider)
        {
            string intermediate;
            try
            {
                intermediate = value.Substring(3);
                return int.Parse(intermediate);
            }
            catch (Exception)
            {
                return 0;
            }
        }
    }
}
