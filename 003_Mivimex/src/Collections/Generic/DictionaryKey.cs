/*
 * Mutable pair of two keys of independent types; it overrides neither Equals nor GetHashCode, so
 * comparisons fall back to ValueType's field-based defaults.
 */
namespace Mivimex.Collections.Generic
{
    public struct DictionaryKey<TKey1, TKey2>
    {
        private TKey1 _key1;

        private TKey2 _key2;

        public DictionaryKey(TKey1 key1, TKey2 key2)
        {
            this._key1 = key1;
            this._key2 = key2;
        }

        public TKey1 Key1
        {
            get { return _key1; }
            set { _key1 = value; }
        }

        public TKey2 Key2
        {
            get { return _key2; }
            set { _key2 = value; }
        }
    }
}
