using System;
using System.Collections.Generic;
using System.Reflection;

namespace Mivimex.Data.Mapping
{
	/// <summary>
	/// Définit la relation entre une classe et une table ou vue de base de données.
	/// </summary>
	/// <typeparam name="TMapping">Type de mapping de classe à utiliser.</typeparam>
	/// <typeparam name="TAttribute">Type d'annotation de mapping de classe à utiliser.</typeparam>
	internal static class TableMapping<TMapping, TAttribute>
		where TMapping : TableMapping
		where TAttribute : TableAttribute
	{
		/// <summary>
		/// Définit le mapping entre une classe et une table ou vue de base de données.
		/// </summary>
		/// <param name="type">Type de classe à consulter.</param>
		public static TMapping GetMapping(Type type)
		{
			if (type == null)
				throw new ArgumentNullException("type");

			// Mappings déjà consultés.
			if (_tableMappings == null)
				_tableMappings = new Dictionary<Type, TMapping>();

			// Mapping de la table.
			TMapping tableMapping = default(TMapping);

			// Si le mapping a déjà été trouvé.
			if (_tableMappings.TryGetValue(type, out tableMapping))
				return tableMapping;

			// Types without the table attribute are cached too, as null, so later calls return
			// null without reflecting again. Each TMapping and TAttribute pair has its own static
			// cache.
			tableMapping = TableMapping<TMapping, TAttribute>.BuildMapping(type);

			// On ajoute le mapping à la liste des mappings connus.
			_tableMappings.Add(type, tableMapping);

			return tableMapping;
		}

		private static TMapping BuildMapping(Type type)
		{
			Type mappingType = typeof(TMapping);
			Type attributeType = typeof(TAttribute);

			// Mapping de base par défaut.
			ConstructorInfo constructor = mappingType.GetConstructor(new Type[] { typeof(Type), attributeType });

			// TMapping must expose a public (Type, TAttribute) constructor. Without it every call
			// throws, since nothing is cached.
			if (constructor == null)
			{
				var message = string.Format("{0} n'a pas de contructeur acceptant 2 arguments (Type, {1}).",
					mappingType.Name, attributeType.Name);
				throw new MissingMethodException(message);
			}

			// Annotations de table.
			object[] attributes = type.GetCustomAttributes(attributeType, true);

			// Attributes declared on base classes count as well, and the first one returned is
			// used.
			if (attributes != null && attributes.Length > 0)
				return(TMapping)constructor.Invoke(new object[] { type, attributes[0] });

			return default(TMapping);
		}

		private static Dictionary<Type, TMapping> _tableMappings;
	}
}
