/*
 * Binds a BigDataGrid to a data source through the grid's BindingContext and exposes the bound
 * list's item properties for building columns and for reading and writing cells. SetDataConnection
 * stores the source and member, asks the BindingContext for a CurrencyManager, subscribes to its
 * events and caches its item PropertyDescriptors. The column, type, value and Contains helpers all
 * read that cached collection, so they only give results after a connection has produced a
 * manager. A source implementing ISupportInitializeNotification that is not yet initialized is
 * left unbound; its Initialized event later reruns SetDataConnection and asks the grid to rebuild
 * its columns. Rows are reached by index in the CurrencyManager's List.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.Globalization;

namespace UIspw
{
    /// <summary>
    /// Gère la connexion entre le BigDataGrid et sa source de données
    /// (inspiré des classes DataGrid du namespace System.Windows.Forms).
    /// </summary>
    internal class BigDataGridConnection
    {
        #region Variables

        /// <summary>
        /// The owning grid, which supplies the BindingContext, the initialized flag, column
        /// creation and the RebuildColumns call after a deferred bind.
        /// </summary>
        private BigDataGrid _dataGrid;

        CurrencyManager currencyManager;

        String dataMember;

        object dataSource;

        /// <summary>
        /// Set only while SetDataConnection is wiring, so a reentrant call made during that window
        /// returns without doing anything.
        /// </summary>
        bool inSetDataConnection;

        /// <summary>
        /// True while dataSource_Initialized is subscribed to the source's Initialized event; keeps
        /// WireDataSource from subscribing twice and UnWireDataSource from removing a handler that
        /// was never added.
        /// </summary>
        bool isDataSourceEventHooked;

        /// <summary>
        /// Item properties of the current CurrencyManager, or null when no manager is bound; every
        /// lookup helper reads this collection.
        /// </summary>
        PropertyDescriptorCollection properties;

        #endregion

        #region Constructors

        internal BigDataGridConnection(BigDataGrid dataGrid)
        {
            this._dataGrid = dataGrid;
        }

        #endregion

        #region Methods (EVENTS)


        void currencyManager_ListChanged(object sender, ListChangedEventArgs e)
        {
        }

        void currencyManager_PositionChanged(object sender, EventArgs e)
        {
        }

        // just launchs the SetDataConnection method when the data source is initialized
        void dataSource_Initialized(object sender, EventArgs e)
        {
            // Unsubscribes first so this handler runs once per deferred bind, then reconnects with
            // the stored source and member, which now reports IsInitialized and binds normally.
            ISupportInitializeNotification supportInitializeNotification = dataSource as ISupportInitializeNotification;

            if (supportInitializeNotification != null)
            {
                supportInitializeNotification.Initialized -= new EventHandler(dataSource_Initialized);
            }

            isDataSourceEventHooked = false;

            this.SetDataConnection(dataSource, dataMember);
           
            this._dataGrid.RebuildColumns();
        }

        #endregion

        #region Methods (HELPERS)

        // checks if the datagrid has a column that matches the prop. passed in
        internal bool Contains(String columnName, bool ignoreCase)
        {
            // Any failure, including properties still being null before a connection, is reported
            // as no match.
            try
            {
                return (this.properties.Find(columnName, ignoreCase) != null);
            }
            catch
            {
                return false;
            }
        }

        // creates the columns based on the passed properties
        // list in the descriptor.
        internal BigDataGridColumn[] GetColumnCollection()
        {
            // Null means no connection yet, as opposed to an empty array, which means the source
            // has no usable properties.
            if (this.properties == null)
            {
                return null;
            }

            ArrayList columns = new ArrayList();

            for (int i = 0; i < this.properties.Count; i++)
            {
                PropertyDescriptor descriptor = this.properties[i];

                // Properties typed as an IList, such as nested child lists, get no column; a null
                // returned by CreateColumn is also skipped.
                if (!(typeof(IList).IsAssignableFrom(descriptor.PropertyType))) // removes any IList columns
                {
                    BigDataGridColumn newColumn = this._dataGrid.CreateColumn(descriptor);
                    if (newColumn != null)
                    {
                        columns.Add(newColumn);
                    }
                }
            }

            BigDataGridColumn[] columnArray = new BigDataGridColumn[columns.Count];
            columns.CopyTo(columnArray);
            return columnArray;
        }

        internal Type GetMemberType(String columnName)
        {
            // Returns null both for an unknown name (the indexer yields null and reading
            // PropertyType throws) and when no connection exists.
            try
            {
                PropertyDescriptor descriptor = this.properties[columnName];
                return descriptor.PropertyType;
            }
            catch
            {
                return null;
            }
        }

        internal Object GetValue(int itemIndex, String columnName)
        {
            try
            {
                PropertyDescriptor descriptor = this.properties[columnName];

                return descriptor.GetValue(this.currencyManager.List[itemIndex]);
            }
            catch (Exception ex)
            {
                // Critical exceptions, which include the NullReferenceException raised for an
                // unknown column name or a missing connection, are rethrown; any other failure
                // returns the exception's type name as the cell value, so an index past the end of
                // the list shows the text "ArgumentOutOfRangeException".
                if (IsCriticalException(ex))
                {
                    throw;
                }

                return ex.GetType().Name;
            }

        }

        private Boolean IsCriticalException(Exception ex)
        {
            return ex is NullReferenceException ||
                   ex is StackOverflowException ||
                   ex is OutOfMemoryException ||
                   ex is System.Threading.ThreadAbortException;
        }

        internal void SetValue(int itemIndex, String columnName, object value)
        {
            try
            {
                PropertyDescriptor descriptor = this.properties[columnName];

                // A null value skips conversion and goes to the descriptor as is.
                if (value != null)
                {
                    Type valueType = value.GetType();
                    Type propertyType = descriptor.PropertyType;

                    // Converts only when the value cannot be assigned to the property type; for
                    // example the string "42" written to an Int32 property becomes 42, parsed with
                    // the current culture.
                    if (!propertyType.IsAssignableFrom(valueType))
                    {
                        value = Convert.ChangeType(value, propertyType, CultureInfo.CurrentCulture);
                    }
                }

                descriptor.SetValue(this.currencyManager.List[itemIndex], value);
            }
            catch (Exception ex)
            {
                // Non-critical failures, such as a FormatException from text that does not parse,
                // are dropped and the row keeps its previous value.
                if (IsCriticalException(ex))
                {
                    throw;
                }

                return;
            }
        }

        #endregion

        #region Methods (DEALLING WITH DATA COONECTION)


        #region OnDataSourceChanged

        private void ResetDataConnectionState()
        {
        }

        internal void SetDataConnection(object dataSource, String dataMember)
        {
            if (this.inSetDataConnection)
            {
                return;
            }

            this.ResetDataConnectionState();

            // make sure we have a dataMember, even if its a blank string
            if (dataMember == null)
            {
                // Normalizes null to empty so dataMember is never null after a connection and its
                // Length can be read.
                dataMember = String.Empty;
            }

            // Drops the Initialized subscription on the previous source before the field is
            // overwritten, since it can only be removed through the old reference.
            UnWireDataSource();

            this.dataSource = dataSource;
            this.dataMember = dataMember;

            // Without a BindingContext only the source and member are stored; the manager and
            // properties keep their previous values.
            if (this._dataGrid.BindingContext != null)
            {
                this.inSetDataConnection = true;
                try
                {
                    // Detaches from the old manager while currencyManager still refers to it.
                    UnWireCurrencyManager();

                    // Null and DBNull sources leave the grid with no manager; WireDataSource may
                    // also leave it null, for a source awaiting initialization or when the
                    // BindingContext entry is not a CurrencyManager.
                    if (this.dataSource != null && this._dataGrid.BindingContext != null && this.dataSource != Convert.DBNull)
                    {
                        WireDataSource();
                    }
                    else
                    {
                        this.currencyManager = null;
                    }
                    WireCurrencyManager();
                    // Properties follow the manager and are null whenever no manager was obtained.
                    this.properties = this.currencyManager != null ? this.currencyManager.GetItemProperties() : null;
                }
                finally
                {
                    // Cleared in finally so an exception during wiring does not block every later
                    // connection.
                    this.inSetDataConnection = false;
                }
            }
        }

        internal bool ShouldChangeDataMember(object newDataSource)
        {
            // Reports false until the grid is initialized and has a BindingContext. For a non-null
            // source it also reports false when the BindingContext entry is not a CurrencyManager,
            // or when the current non-empty member names a property of the new source; in every
            // other case, a null source included, it reports true.
            if (!this._dataGrid._initialized)
            {
                return false;
            }
            if (this._dataGrid.BindingContext == null)
            {
                return false;
            }
            if (newDataSource != null)
            {
                CurrencyManager manager = this._dataGrid.BindingContext[newDataSource] as CurrencyManager;
                if (manager == null)
                {
                    return false;
                }
                PropertyDescriptorCollection props = manager.GetItemProperties();
                if ((this.dataMember.Length != 0) && (props[this.dataMember] != null))
                {
                    return false;
                }
            }
            return true;
        }

        #endregion

        #region Wire/UnwireDataSource

        private void UnWireDataSource()
        {
            // Unsubscribes only when the flag shows the handler was added.
            ISupportInitializeNotification supportInit = this.dataSource as ISupportInitializeNotification;
            if (supportInit != null && isDataSourceEventHooked)
            {
                supportInit.Initialized -= new EventHandler(dataSource_Initialized);
                this.isDataSourceEventHooked = false;
            }
        }

        private void WireDataSource()
        {
            ISupportInitializeNotification supportInit = this.dataSource as ISupportInitializeNotification;
            // A source that is not yet initialized gets a single Initialized subscription and no
            // manager; binding resumes in dataSource_Initialized.
            if (supportInit != null && !supportInit.IsInitialized)
            {
                // we couldnt fix the datasource, so we are not initialized
                if (!isDataSourceEventHooked)
                {
                    supportInit.Initialized += new EventHandler(dataSource_Initialized);
                    this.isDataSourceEventHooked = true;
                }
                currencyManager = null;
                return;
            }

            // The cast yields null when the BindingContext returns a manager that is not a
            // CurrencyManager.
            currencyManager = this._dataGrid.BindingContext[dataSource, dataMember] as CurrencyManager;
        }

        #endregion

        #region Wire/UnWireCurrencyManager

        private void UnWireCurrencyManager()
        {
            if (currencyManager != null)
            {
                currencyManager.PositionChanged -= new EventHandler(currencyManager_PositionChanged);
                currencyManager.ListChanged -= new ListChangedEventHandler(currencyManager_ListChanged);
            }
        }

        private void WireCurrencyManager()
        {
            if (currencyManager != null)
            {
                currencyManager.PositionChanged += new EventHandler(currencyManager_PositionChanged);
                currencyManager.ListChanged += new ListChangedEventHandler(currencyManager_ListChanged);
            }
        }


        #endregion

        #endregion

        #region Properties

        internal System.Windows.Forms.CurrencyManager CurrencyManager
        {
            get
            {
                return this.currencyManager;
            }
        }

        internal string DataMember
        {
            get
            {
                return this.dataMember;
            }
        }

        internal object DataSource
        {
            get
            {
                return this.dataSource;
            }
        }

        internal IList List
        {
            get
            {
                // Null when no manager is bound, for example before the first connection or while
                // the source awaits initialization.
                if (this.currencyManager != null)
                {
                    return this.currencyManager.List;
                }
                else
                {
                    return null;
                }
            }
        }

        #endregion
    }
}
