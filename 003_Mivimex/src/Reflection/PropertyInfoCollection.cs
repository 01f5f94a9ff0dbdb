namespace Mivimex.Reflection
{
    using System;
    using System.Collections;
    using System.Collections.Specialized;
    using System.Diagnostics;
    using System.Reflection;

    /// <summary>
    /// Collection d'informations sur les properties (<see cref="PropertyInfo"/>) d'un objet.
    /// </summary>
    public class  PropertyInfoCollection : CollectionBase
    {
        /// <summary>
        /// Instance du dictionnaire.
        /// </summary>
        private HybridDictionary _dictionary;
        

        /// <summary>
        /// Construit la collection à partir d'un objet.
        /// </summary>
        /// <param name="component">Objet dont on réccupére l'ensemble des propriétés.</param>
        [DebuggerStepThrough]
        public PropertyInfoCollection(object component)
        {
            if (component == null)
            {
                throw new ArgumentNullException("component");
            }

            // Uses the runtime type, so for a derived instance the properties of the derived class
            // are included.
            this.Initialize(component.GetType());
        }

        /// <summary>
        /// Construit la collection à partir d'un type.
        /// </summary>
        /// <param name="type">Type dont on réccupére l'ensemble des propriétés.</param>
        [DebuggerStepThrough]
        public PropertyInfoCollection(Type type)
        {
            // A null type is rejected in Initialize.
            this.Initialize(type);
        }

        /// <summary>
        /// Initialise la collection.
        /// </summary>
        /// <param name="type">Type dont on réccupére l'ensemble des propriétés.</param>
        [DebuggerStepThrough]
        private void Initialize(Type type)
        {
            if (type == null)
            {
                throw new ArgumentNullException("type");
            }

            _dictionary = new HybridDictionary();

            // GetProperties() returns all public properties, static ones included. Names must be
            // unique: two properties with the same name, such as overloaded indexers, make
            // HybridDictionary.Add throw ArgumentException.
            foreach(PropertyInfo pi in type.GetProperties())
            {
                this.InnerList.Add(pi);
                // The list keeps the reflection order for positional access, and the dictionary
                // gives case-sensitive lookup by name.
                _dictionary.Add(pi.Name, pi);
            }
        }

		/// <summary>
        /// Indexeur par position.
        /// </summary>
        public PropertyInfo this[int index]
		{
			[DebuggerStepThrough]
			get
			{
                // An index outside the list makes the inner list throw
                // ArgumentOutOfRangeException.
                return (PropertyInfo) this.InnerList[index];
			}
		}

        /// <summary>
        /// Indexeur par nom.
        /// </summary>
        public PropertyInfo this[string name]
        {
            [DebuggerStepThrough]
            get
            {
                // An unknown name returns null rather than throwing.
                return (PropertyInfo) _dictionary[name];
            }
        }


        /// <summary>
        /// Retourne la position d'une propriété dans la collection.
        /// </summary>
        /// <param name="property">Informations d'une propriété (<see cref="PropertyInfo"/>).</param>
        /// <returns>La position (<c>base 0</c>) de la propriété ou <c>-1</c> e la propriété n'existe pas.</returns>
        [DebuggerStepThrough]
        public int IndexOf(PropertyInfo property)
		{
			return this.InnerList.IndexOf(property);
		}


        /// <summary>
        /// Retourne la position d'une propriété dans la collection.
        /// </summary>
        /// <param name="name">Nom de la propriété.</param>
        /// <returns>La position (<c>base 0</c>) de la propriété ou <c>-1</c> e la propriété n'existe pas.</returns>
        [DebuggerStepThrough]
        public int IndexOf(string name)
        {
            // For an unknown name the lookup gives null, which Initialize never stores, so the
            // result is -1.
            return this.InnerList.IndexOf(this[name]);
        }
    }
}
