/*
 * Base for class-based enumerations, where a derived TEnum declares public static fields of its
 * own type, each holding an instance with a distinct non-null key. On first use, KeyValues
 * reflects over those fields and builds a key-to-instance dictionary, which GetValue, TryGetValue,
 * IsDefinedKey, IsDefinedValue and Values all read. Equals, GetHashCode and ToString use the key
 * when it is not null, and the == and != operators delegate to Equals, so two instances with equal
 * keys compare equal.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Mivimex
{
    public abstract class EnumClass<TKey, TEnum>
        where TEnum : EnumClass<TKey, TEnum>
    {
        /// <summary>
        /// Static field of a generic class, so each closed TEnum gets its own table, filled lazily
        /// by KeyValues.
        /// </summary>
        private static Dictionary<TKey, TEnum> _keyValues;

        static EnumClass()
        {
        }

        protected EnumClass()
            : this(default(TKey))
        {
        }

        protected EnumClass(TKey key)
        {
            this.Key = key;
        }

        protected TKey Key { get; set; }

        public override bool Equals(object obj)
        {
            // The other object must be a TEnum; null or any other type gives false.
            var enumClass = obj as TEnum;

            if (ReferenceEquals(enumClass, null))
                return false;

            // Two null keys count as equal.
            if (Key != null)
                return Key.Equals(enumClass.Key);
            else if (enumClass.Key != null)
                return enumClass.Key.Equals(Key);
            else
                return true;
        }

        public override int GetHashCode()
        {
            // Without a key, the hash and text fall back to object identity and the type name.
            if (Key != null)
                return Key.GetHashCode();
            else
                return base.GetHashCode();
        }

        public override string ToString()
        {
            if (Key != null)
                return Key.ToString();
            else
                return base.ToString();
        }

        public static bool operator ==(EnumClass<TKey, TEnum> value1, EnumClass<TKey, TEnum> value2)
        {
            // Two nulls are equal, while a null and a non-null never are, because Equals returns
            // false for null.
            if (!ReferenceEquals(value1, null))
                return value1.Equals(value2);
            else
                return ReferenceEquals(value2, null) || value2.Equals(value1);
        }

        public static bool operator !=(EnumClass<TKey, TEnum> value1, EnumClass<TKey, TEnum> value2)
        {
            if (!ReferenceEquals(value1, null))
                return !value1.Equals(value2);
            else
                return !ReferenceEquals(value2, null) && !value2.Equals(value1);
        }

        /// <exception cref="System.Collections.Generic.KeyNotFoundException"></exception>
        public static TEnum GetValue(TKey key)
        {
            // A null key is rejected first; an unknown key throws KeyNotFoundException from the
            // dictionary indexer.
            if (key == null)
                throw new ArgumentNullException("key");

            // Exception possible
            return KeyValues[key];
        }

        public static TEnum GetValueOrDefault(TKey key)
        {
            // TEnum is a class, so this default is null.
            return GetValueOrDefault(key, default(TEnum));
        }

        public static TEnum GetValueOrDefault(TKey key, TEnum defaultValue)
        {
            TEnum value;

            if (TryGetValue(key, out value))
                return value;
            else
                return defaultValue;
        }

        public static bool IsDefinedKey(TKey key)
        {
            // Unlike TryGetValue, a null key is not checked here; it reaches
            // Dictionary.ContainsKey, which throws ArgumentNullException.
            return KeyValues.ContainsKey(key);
        }

        public static bool IsDefinedValue(TEnum value)
        {
            // Uses a linear scan with TEnum.Equals, so any instance with an equal key counts as
            // defined.
            return KeyValues.ContainsValue(value);
        }

        public static bool TryGetValue(TKey key, out TEnum value)
        {
            if (key == null)
                throw new ArgumentNullException("key");

            return KeyValues.TryGetValue(key, out value);
        }

        private static Dictionary<TKey, TEnum> KeyValues
        {
            get
            {
                // Reflection runs only on the first access.
                if (_keyValues == null)
                {
                    Type type = typeof(TEnum);

                    _keyValues = new Dictionary<TKey, TEnum>();

                    FieldInfo[] fields = typeof(TEnum).GetFields(BindingFlags.Public | BindingFlags.Static);

                    foreach (FieldInfo field in fields)
                    {
                        // Static fields of any other type, including ones typed as a base class,
                        // are skipped.
                        if (field.FieldType != type)
                            continue;

                        // For a static field, FieldInfo.GetValue ignores the instance argument, so
                        // passing the field itself still reads its value.
                        var enumClass = (TEnum)field.GetValue(field);

                        // A null field, a null key or a repeated key stops the build with an
                        // exception naming the field.
                        if (ReferenceEquals(enumClass, null))
                        {
                            string message = string.Format("{0}.{1} doit être non null.", type.Name, field.Name);
                            throw new NullReferenceException(message);
                        }
                        else if (enumClass.Key == null)
                        {
                            string message = string.Format("{0}.{1} doit avoir une clé non null.", type.Name, field.Name);
                            throw new NullReferenceException(message);
                        }
                        else if (_keyValues.ContainsKey(enumClass.Key))
                        {
                            string message = string.Format("{0}.{1} doit avoir une clé unique.", type.Name, field.Name);
                            throw new Exception(message);
                        }
                        else
                            _keyValues.Add(enumClass.Key, enumClass);
                    }
                }

                return _keyValues;
            }
        }

        public static IEnumerable<TEnum> Values
        {
            get { return KeyValues.Values; }
        }
    }
}
