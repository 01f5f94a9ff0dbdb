/*
 * Converts a CSV field to a bool, accepting exactly "0" for false and "1" for true; any other
 * value, including null or " 1", raises FormatException.
 */
using System;
using Mivimex.Data;

namespace Obmevo.Data
{
    public class BooleanCsvParser : CsvParser
    {
        public override object Parse(string value, Type conversionType, IFormatProvider provider)
        {
            if (value != "0" && value != "1")
                throw new FormatException("Valeurs attendues : 0 pour false et 1 pour true.");
            return ("1".Equals(value));
        }
    }
}
