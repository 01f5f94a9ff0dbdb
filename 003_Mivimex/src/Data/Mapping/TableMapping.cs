namespace Mivimex.Data.Mapping
{
    using System;


    /// <summary>
    /// Mappage d'une classe à une table.
    /// </summary>
    public abstract class TableMapping
    {
        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="TableMapping"/>.
        /// </summary>
        /// <param name="type">Type de la classe.</param>
        /// <exception cref="ArgumentNullException"><paramref name="type"/> est <c>null</c>.</exception>
        protected TableMapping(Type type)
        {
            if (type == null)
            {
                throw new ArgumentNullException("type");
            }

            this.ClassType = type;
            // TableName stays null until a derived constructor sets it. ActionQuery treats a null
            // table name as a missing mapping.
            this.TableName = null;
        }


        /// <summary>
        /// Obtient le nom de la classe.
        /// </summary>
        /// <value>Le nom de la classe.</value>
        public string ClassName
        {
            // The short type name, without namespace.
            get { return this.ClassType.Name; }
        }


        /// <summary>
        /// Obtient le type de la classe.
        /// </summary>
        /// <value>Le type de la classe.</value>
        public Type ClassType { get; private set; }


        /// <summary>
        /// Obtient le nom de la table.
        /// </summary>
        /// <value>Le nom de la table.</value>
        public string TableName { get; protected set; }


        /// <summary>
        /// Retourne la chaîne formatée contenant le nom de la classe et le nom de la table.
        /// </summary>
        /// <returns>Une chaîne représentant l'objet courant.</returns>
        public override string ToString()
        {
            return string.Format("{0}, {1}", this.ClassName, this.TableName);
        }
    }
}
