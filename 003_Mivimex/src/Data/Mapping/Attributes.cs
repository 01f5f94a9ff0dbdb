/*
 * Marker attributes that give a class a table name; the abstract base holds the Name, and the
 * three empty subclasses differ only by type.
 */
namespace Mivimex.Data.Mapping
{
    using System;

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public abstract class TableAttribute : Attribute
    {
        #region Properties

        public String Name { get; set; }

        #endregion
    }

    public class CsvTableAttribute : TableAttribute
    {
    }

    public class DbTableAttribute : TableAttribute
    {
    }

    public class JsonTableAttribute : TableAttribute
    {
    }
}
