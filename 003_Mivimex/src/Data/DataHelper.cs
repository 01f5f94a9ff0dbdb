/*
 * Turns rows of an IDataReader, or of a CSV stream read through CsvDataReader, into objects with a
 * parameterless constructor by matching field names to writable property names. GetList and the
 * public GetObject overloads build the name-to-ordinal map and the property descriptors, then hand
 * each row to the private GetObject, which fills one new instance. ConvertToDbType works in the
 * other direction, preparing a property value for a database column. A type mismatch surfaces as
 * an InvalidCastException whose message names the property and both types.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.IO;
using System.Reflection;
using Mivimex.Csv;
using Mivimex.Data.Mapping;

namespace Mivimex.Data
{
    public static class DataHelper
    {
        /// <summary>
        /// Null becomes DBNull, a string for a string column is shortened to DbColumnSize unless
        /// that is -1, and an enum becomes its underlying integral value.
        /// </summary>
        internal static object ConvertToDbType(
            object value,
            DbColumnMapping columnMapping)
        {
            if (value == null || value == DBNull.Value)
            {
                return DBNull.Value;
            }
            else if (value is string && columnMapping.PropertyType == typeof(string))
            {
                // Tronque la valeur si taille maxi dépassée.

                string text = (string)value;
                int maxLength = columnMapping.DbColumnSize;

                // With DbColumnSize 5, "abcdefgh" is sent as "abcde".
                if (maxLength != -1 && text.Length > maxLength)
                {
                    value = text.Substring(0, maxLength);
                }

                return value;
            }

            Type type = value.GetType();

            // For example, a value of an int-backed enum is returned as an int.
            if (type.IsEnum)
            {
                return Convert.ChangeType(value, Enum.GetUnderlyingType(type), null);
            }
            else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>))
            {
                return Convert.ChangeType(value, TypeEx.GetNullableTypeArgument(type), null);
            }
            else
            {
                return value ?? DBNull.Value;
            }
        }

        public static List<TItem> GetList<TItem>(
            Stream stream,
            CsvSettings settings,
            CultureInfo culture)
            where TItem : new()
        {
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }

            if (settings == null)
            {
                throw new ArgumentNullException("settings");
            }

            if (culture == null)
            {
                throw new ArgumentNullException("culture");
            }

            // Columns are located through TItem's CSV mappings; the reader is disposed only after
            // every row has been turned into an object.
            var mappings = CsvColumnMapping.GetMappings(typeof(TItem));

            using (CsvDataReader dataReader = new CsvDataReader(stream, settings, culture, mappings))
            {
                return DataHelper.GetList<TItem>(dataReader);
            }
        }

        /// <summary>
        /// Reads the reader to the end; a reader with no rows gives an empty list.
        /// </summary>
        public static List<TItem> GetList<TItem>(this IDataReader dataReader) where TItem : new()
        {
            if (dataReader == null)
            {
                throw new ArgumentNullException("dataReader");
            }

            List<TItem> list = new List<TItem>();
            Dictionary<string, int> ordinals = null;
            PropertyDescriptorCollection properties = null;

            while (dataReader.Read())
            {
                // The ordinals and descriptors are built once, on the first row, and reused for
                // every later row.
                if (ordinals == null)
                {
                    ordinals = DataHelper.GetOrdinals(dataReader);
                    properties = TypeDescriptor.GetProperties(typeof(TItem));
                }

                TItem item = DataHelper.GetObject<TItem>(dataReader, ordinals, properties);
                list.Add(item);
            }

            return list;
        }

        /// <exception cref="System.ArgumentNullException"></exception>
        /// <exception cref="System.ArgumentException"></exception>
        public static TItem GetObject<TItem>(
            Stream stream,
            CsvSettings settings,
            CultureInfo culture)
            where TItem : new()
        {
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }

            if (settings == null)
            {
                throw new ArgumentNullException("settings");
            }

            if (culture == null)
            {
                throw new ArgumentNullException("culture");
            }

            var mappings = CsvColumnMapping.GetMappings(typeof(TItem));

            using (CsvDataReader dataReader = new CsvDataReader(stream, settings, culture, mappings))
            {
                // Only the first record is read; with no record the result is default(TItem),
                // which is null for a reference type.
                if (dataReader.Read())
                {
                    return DataHelper.GetObject<TItem>(dataReader);
                }
                else
                {
                    return default(TItem);
                }
            }
        }

        /// <summary>
        /// Rebuilds the ordinal map and descriptors on every call, so GetList is the cheaper path
        /// for many rows.
        /// </summary>
        public static TItem GetObject<TItem>(this IDataRecord dataRecord)
            where TItem : new()
        {
            Dictionary<string, int> ordinals = DataHelper.GetOrdinals(dataRecord);
            PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(typeof(TItem));

            return GetObject<TItem>(dataRecord, ordinals, properties);
        }

        private static TItem GetObject<TItem>(
            IDataRecord dataRecord,
            Dictionary<string, int> ordinals,
            PropertyDescriptorCollection properties)
            where TItem : new()
        {
            TItem item = new TItem();
            // Set to true once any property is assigned; if no property matched a field, the type
            // is treated as incompatible with the source and ArgumentException is thrown below.
            bool success = false;

            // Allows callers that have no descriptors yet to pass null.
            if (properties == null)
            {
                properties = TypeDescriptor.GetProperties(typeof(TItem));
            }

            foreach (PropertyDescriptor property in properties)
            {
                // Assigne une propriété uniquement si elle est accessible en écriture et s'il y a une correspondance avec l'un des champs retournés par le jeu de données.
                if (!property.IsReadOnly)
                {
                    int ordinal = -1;

                    // The match is case-sensitive because the dictionary uses the default string
                    // comparer; a property with no same-named field keeps the value given by its
                    // constructor.
                    if (ordinals.TryGetValue(property.Name, out ordinal))
                    {
                        Type propertyType = property.PropertyType;
                        object value = dataRecord[ordinal];

                        // A null or DBNull field becomes TypeEx.GetDefault of the property type.
                        if (value == null || value == DBNull.Value)
                        {
                            value = TypeEx.GetDefault(propertyType);
                        }
                        else if (value.GetType() != propertyType)
                        {
                            // Only enum and Nullable targets are checked here: the field must
                            // already hold the underlying type, such as an int for an int-backed
                            // enum or for int?. Any other differing type goes straight to
                            // SetValue, and a failure there is wrapped below.
                            bool typeMismatch = false;

                            if (propertyType.IsEnum)
                            {
                                Type underlyingType = Enum.GetUnderlyingType(propertyType);
                                typeMismatch = (value.GetType() != underlyingType);
                            }
                            else if (propertyType.IsGenericType && propertyType.GetGenericTypeDefinition() == typeof(Nullable<>))
                            {
                                Type underlyingType = TypeEx.GetNullableTypeArgument(propertyType);
                                typeMismatch = (underlyingType == null || value.GetType() != underlyingType);
                            }

                            if (typeMismatch)
                            {
                                throw NewInvalidCastException(typeof(TItem), property, value, null);
                            }
                        }

                        try
                        {
                            property.SetValue(item, value);
                            success = true;
                        }
                        catch (Exception exception)
                        {
                            // Any exception from SetValue is rethrown as InvalidCastException,
                            // with the original kept as the inner exception.
                            throw NewInvalidCastException(typeof(TItem), property, value, exception);
                        }
                    }
                }
            }

            if (!success)
            {
                throw new ArgumentException("Type incompatible avec la source données.", typeof(TItem).Name);
            }

            return item;
        }

        public static Dictionary<string, int> GetOrdinals(IDataRecord dataRecord)
        {
            Dictionary<string, int> ordinals = new Dictionary<string, int>();
            int fieldCount = dataRecord.FieldCount;

            for (int index = 0; index < fieldCount; index++)
            {
                string fieldName = dataRecord.GetName(index);
                // Add throws ArgumentException when two fields share a name, so a record with
                // duplicate column names cannot be mapped.
                ordinals.Add(fieldName, index);
            }

            return ordinals;
        }

        private static InvalidCastException NewInvalidCastException(Type itemType, PropertyDescriptor property, object value, Exception innerException)
        {
            // Placeholders are the property type, item type.property, and the runtime type of the
            // source value.
            string message = "Incompatibilité entre le type {0} du champ {1}.{2} et le type {3} de la source données.";
            message = string.Format(message, property.PropertyType.Name, itemType.Name, property.Name, value.GetType().Name);

            if (innerException != null)
            {
                return new InvalidCastException(message, innerException);
            }
            else
            {
                return new InvalidCastException(message);
            }
        }
    }
}
