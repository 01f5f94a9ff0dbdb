namespace Mivimex.Collections.Generic
{
    /// <summary>
    /// A struct containing three separate keys simulating a 3-dimension dictionary key structure.
    /// </summary>
    /// <typeparam name="TKey1">The 1st dimension key type.</typeparam>
    /// <typeparam name="TKey2">The 2nd dimension key type.</typeparam>
    /// <typeparam name="TKey3">The 3rd dimension key type.</typeparam>
    public struct DictionaryKey<TKey1, TKey2, TKey3>
    {
        #region Fields

        /// <summary>
        /// The 1st dimension key.
        /// </summary>
        private TKey1 _key1;
        /// <summary>
        /// The 2nd dimension key.
        /// </summary>
        private TKey2 _key2;
        /// <summary>
        /// The 3rd dimension key.
        /// </summary>
        private TKey3 _key3;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="DictionaryKey&lt;TKey1,TKey2,TKey3&gt;"/> struct.
        /// </summary>
        /// <param name="key1">The 1st dimension key.</param>
        /// <param name="key2">The 2nd dimension key.</param>
        /// <param name="key3">The 3rd dimension key.</param>
        public DictionaryKey(TKey1 key1, TKey2 key2, TKey3 key3)
        {
            // A struct constructor must assign every field before returning. The implicit
            // parameterless constructor leaves all three keys at their default values.
            _key1 = key1;
            _key2 = key2;
            _key3 = key3;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the key in the 1st dimension.
        /// </summary>
        /// <value>The key in the 1st dimension.</value>
        public TKey1 Key1
        {
            get
            {
                return _key1;
            }
            // Because this is a value type, setting a key changes only that copy. A copy read back
            // out of a collection can be modified without altering the stored key.
            set
            {
                _key1 = value;
            }
        }

        /// <summary>
        /// Gets or sets the key in the 2nd dimension.
        /// </summary>
        /// <value>The key in the 2nd dimension.</value>
        public TKey2 Key2
        {
            get
            {
                return _key2;
            }
            set
            {
                _key2 = value;
            }
        }

        /// <summary>
        /// Gets or sets the key in the 3rd dimension.
        /// </summary>
        /// <value>The key in the 3rd dimension.</value>
        public TKey3 Key3
        {
            // No Equals or GetHashCode is defined here, so equality and hashing come from
            // ValueType's defaults, which compare the three field values.
            get
            {
                return _key3;
            }
            set
            {
                _key3 = value;
            }
        }

        #endregion
    }
}
