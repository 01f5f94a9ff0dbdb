/*
 * Reads the first eight characters as year, month and day and builds a DateTime at midnight; any
 * characters after the eighth are ignored. Any failure, such as null, a short string, non-digits
 * or an impossible day, is rethrown as a FormatException.
 */
using System;
using Mivimex.Data;

namespace Obmevo.Data
{
    public class DateTimeCsvParser : CsvParser
    {
        public override object Parse(string value, Type conversionType, IFormatProvider provider)
        {
            try
            {
                var year = value.Substring(0, 4);
                var month = value.Substring(4, 2);
                var day = value.Substring(6, 2);
                return new DateTime(int.Parse(year), int.Parse(month), int.Parse(day));
            }
            catch (Exception e)
            {
                throw new FormatException("Format attendu : yyyyMMdd.", e);
            }
        }
    }
}
