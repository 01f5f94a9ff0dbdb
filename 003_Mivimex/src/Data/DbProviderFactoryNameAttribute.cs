using System;

namespace Mivimex.Data
{
    /// <summary>
    /// Attribut permettant de repérer les usines de création de requêtes sql.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class DbProviderFactoryNameAttribute : Attribute
    {
        /// <summary>
        /// Constructeur.
        /// </summary>
        public DbProviderFactoryNameAttribute(string providerName)
        {
            // DbFactory matches this name case-insensitively against the invariant name passed to
            // GetFactory. AllowMultiple is false, so each class names one provider.
            ProviderName = providerName;
        }
        /// <summary>
        /// Nom du provider.
        /// </summary>
        public string ProviderName { get; set; }
    }
}
