/*
 * Extension methods on Type for reflection-based code: default values, Nullable<T> unwrapping, and
 * classification as flags enum, nullable, numeric or signed. GetDefault relies on IsNullable to
 * choose between null and a created instance, while the other methods stand alone. Each method
 * throws ArgumentNullException for a null type.
 */
using System;
using System.Runtime.CompilerServices;
using System.Reflection;

namespace Mivimex
{
    public static class TypeEx
    {

        #region Public Methods

        public static Object GetDefault(this Type type)
        {
            if (type == null)
            {
                throw new ArgumentNullException("type");
            }

            // Reference types and Nullable<T> both yield null, so Activator.CreateInstance only
            // sees non-nullable value types and returns their zeroed value; for example,
            // typeof(int) gives a boxed 0.
            if (type.IsNullable())
            {
                return null;
            }

            return Activator.CreateInstance(type);
        }

        public static Type GetNullableTypeArgument(this Type type)
        {
            if (type == null)
            {
                throw new ArgumentNullException("type");
            }

            if (!type.IsGenericType)
            {
                return null;
            }

            // Example: typeof(int?) gives typeof(int), while typeof(int), typeof(string) or
            // List<int> give null.
            if (type.GetGenericTypeDefinition() != typeof(Nullable<>))
            {
                return null;
            }

            Type[] typeArguments = type.GetGenericArguments();

            if (typeArguments == null || typeArguments.Length != 1)
            {
                return null;
            }

            return typeArguments[0];
        }

        public static Boolean IsFlagsEnum(this Type type)
        {
            if (type == null)
            {
                throw new ArgumentNullException("type");
            }

            // FlagsAttribute is looked up on the enum type itself only, without inherited
            // attributes.
            return type.IsEnum && type.IsDefined(typeof(FlagsAttribute), false);
        }

        public static Boolean IsNullable(this Type type)
        {
            if (type == null)
            {
                throw new ArgumentNullException("type");
            }

            // Every reference type counts as nullable; among value types only Nullable<T> does.
            if (!type.IsValueType)
            {
                return true;
            }

            return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>);
        }

        public static Boolean IsNumeric(this Type type)
        {
            if (type == null)
            {
                throw new ArgumentNullException("type");
            }

            // Type.GetTypeCode maps an enum to its underlying type's code, so enums count as
            // numeric here, while Nullable<int>, Char and Boolean do not.
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Byte:
                case TypeCode.SByte:
                case TypeCode.UInt16:
                case TypeCode.UInt32:
                case TypeCode.UInt64:
                case TypeCode.Int16:
                case TypeCode.Int32:
                case TypeCode.Int64:
                case TypeCode.Decimal:
                case TypeCode.Double:
                case TypeCode.Single:
                    return true;

                default:
                    return false;
            }
        }

        public static Boolean IsSigned(this Type type)
        {
            if (type == null)
            {
                throw new ArgumentNullException("type");
            }

            // Decimal and the floating-point types count as signed. Unsigned integers and every
            // non-numeric code give false, and enums follow their underlying type.
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.SByte:
                case TypeCode.Int16:
                case TypeCode.Int32:
                case TypeCode.Int64:
                case TypeCode.Decimal:
                case TypeCode.Double:
                case TypeCode.Single:
                    return true;

                default:
                    return false;
            }
        }

        #endregion

    }
}
