/*
 * Stores values under three keys by nesting: the base dictionary maps each first key to a two-key
 * dictionary that holds the second and third keys. The single-key indexer and Add pass inner
 * dictionaries through after a null check. The three-key indexer, Add and TryGetValue look up the
 * inner dictionary, creating it on first write, and delegate to it. The comparers for the second
 * and third keys are kept only so that each inner dictionary created here receives them. Count,
 * ContainsValue and the enumerators walk every inner dictionary, so their cost grows with the
 * number of first keys.
 */
using Mivimex.Logging;
using System;
using System.Collections.Generic;

namespace Mivimex.Collections.Generic
{
    public class Dictionary<TKey1, TKey2, TKey3, TValue> :
        System.Collections.Generic.Dictionary<TKey1, Dictionary<TKey2, TKey3, TValue>>
    {

        #region Constructors

        /// <summary>
        /// Handed to each inner dictionary this class creates; null is passed along as given.
        /// </summary>
        private System.Collections.Generic.IEqualityComparer<TKey2> _comparer2;
        private System.Collections.Generic.IEqualityComparer<TKey3> _comparer3;

        public Dictionary()
            : this(null, null, null)
        {
            return;
        }

        public Dictionary(System.Collections.Generic.IEqualityComparer<TKey1> comparer1)
            : this(comparer1, null, null)
        {
            return;
        }

        public Dictionary(System.Collections.Generic.IEqualityComparer<TKey1> comparer1, System.Collections.Generic.IEqualityComparer<TKey2> comparer2)
            : this(comparer1, comparer2, null)
        {
            return;
        }

        /// <summary>
        /// comparer1 goes to the base dictionary, where null means the default comparer for TKey1.
        /// </summary>
        public Dictionary(System.Collections.Generic.IEqualityComparer<TKey1> comparer1, System.Collections.Generic.IEqualityComparer<TKey2> comparer2, System.Collections.Generic.IEqualityComparer<TKey3> comparer3)
            : base(comparer1)
        {
            _comparer2 = comparer2;
            _comparer3 = comparer3;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Hides the base indexer so that writes reject null, which keeps every inner dictionary
        /// stored through this class non-null for Count and the enumerators. Reads still throw
        /// KeyNotFoundException from the base when key1 is absent.
        /// </summary>
        public new Dictionary<TKey2, TKey3, TValue> this[TKey1 key1]
        {
            get
            {
                return base[key1];
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                base[key1] = value;
            }
        }

        public TValue this[TKey1 key1, TKey2 key2, TKey3 key3]
        {
            get
            {
                Dictionary<TKey2, TKey3, TValue> pointerDictionaryDictionary;

                if (!this.TryGetValue(key1, out pointerDictionaryDictionary))
                {
                    // A missing first key fails here, with the key's text as the message; misses
                    // on the second or third key are left to the inner dictionary.
                    throw new KeyNotFoundException(key1.ToString());
                }

                return pointerDictionaryDictionary[key2, key3];
            }
            set
            {
                // Both inner keys are checked before any inner dictionary is created, so a
                // rejected call leaves the structure unchanged.
                if (key2 == null)
                {
                    throw new ArgumentNullException("key2");
                }

                if (key3 == null)
                {
                    throw new ArgumentNullException("key3");
                }

                Dictionary<TKey2, TKey3, TValue> pointerDictionaryDictionary;

                if (!this.TryGetValue(key1, out pointerDictionaryDictionary))
                {
                    // The first write under key1 creates the inner dictionary with the stored
                    // comparers. It registers it through the checked single-key indexer before the
                    // value is stored in it.
                    this[key1] = pointerDictionaryDictionary = new Dictionary<TKey2, TKey3, TValue>(this._comparer2, this._comparer3);
                }

                pointerDictionaryDictionary[key2, key3] = value;

            }
        }

        /// <summary>
        /// Hides the base Count by summing the inner counts, so it counts stored values, not first
        /// keys. Example: key1 "a" holding 2 entries and "b" holding 3 gives 5, while base.Count is
        /// 2; code that holds this object as the base type still gets 2.
        /// </summary>
        public new System.Int32 Count
        {
            get
            {
                Int32 count = 0;

                foreach (Dictionary<TKey2, TKey3, TValue> pointerDictionaryKey in this.Values)
                {
                    count += pointerDictionaryKey.Count;
                }

                return count;
            }
        }

        #endregion

        #region Public Methods

        public void Add(TKey1 key1, Dictionary<TKey2, TKey3, TValue> value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            // The base Add throws ArgumentException if key1 is already present; an existing inner
            // dictionary is never merged or replaced here.
            base.Add(key1, value);
        }

        public void Add(TKey1 key1, TKey2 key2, TKey3 key3, TValue value)
        {
            if (key2 == null)
            {
                throw new ArgumentNullException("key2");
            }

            if (key3 == null)
            {
                throw new ArgumentNullException("key3");
            }

            Dictionary<TKey2, TKey3, TValue> pointerDictionaryDictionary;

            // Same creation on first use as the three-key setter, but the last step calls the
            // inner Add rather than its indexer, so duplicate handling is left to the inner
            // dictionary.
            if (!this.TryGetValue(key1, out pointerDictionaryDictionary))
            {
                this[key1] = pointerDictionaryDictionary = new Dictionary<TKey2, TKey3, TValue>(this._comparer2, this._comparer3);
            }

            pointerDictionaryDictionary.Add(key2, key3, value);
        }

        public Boolean ContainsKey(TKey1 key1, TKey2 key2)
        {
            Dictionary<TKey2, TKey3, TValue> pointerDictionaryDictionary;

            // An absent first key gives false without touching any inner dictionary.
            if (this.TryGetValue(key1, out pointerDictionaryDictionary))
            {
                return pointerDictionaryDictionary.ContainsKey(key2);
            }

            return false;
        }

        public Boolean ContainsKey(TKey1 key1, TKey2 key2, TKey3 key3)
        {
            Dictionary<TKey2, TKey3, TValue> pointerDictionaryDictionary;

            if (this.TryGetValue(key1, out pointerDictionaryDictionary))
            {
                return pointerDictionaryDictionary.ContainsKey(key2, key3);
            }

            return false;
        }

        public Boolean ContainsValue(TValue value)
        {
            // Linear scan over every inner dictionary, returning at the first one that reports the
            // value.
            foreach (Dictionary<TKey2, TKey3, TValue> pointerDictionaryKey in this.Values)
            {
                if (pointerDictionaryKey.ContainsValue(value))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Runs lazily as an iterator, so nothing is read until enumeration starts, and changing
        /// the outer dictionary during enumeration makes its Keys enumerator throw. Each inner key
        /// pair is widened into a triple with its first key.
        /// </summary>
        public System.Collections.Generic.IEnumerable<DictionaryKey<TKey1, TKey2, TKey3>> EnumerateKeys()
        {
            foreach (TKey1 pointerTypeKey1 in this.Keys)
            {
                foreach (DictionaryKey<TKey2, TKey3> pointerDictionaryKey23 in this[pointerTypeKey1].EnumerateKeys())
                {
                    yield return new DictionaryKey<TKey1, TKey2, TKey3>(pointerTypeKey1, pointerDictionaryKey23.Key1, pointerDictionaryKey23.Key2);
                }
            }
        }

        public System.Collections.Generic.IEnumerable<DictionaryKey<TKey1, TKey2, TKey3>> EnumerateKeys(TKey1 key1)
        {
            Dictionary<TKey2, TKey3, TValue> pointerDictionaryDictionary;

            // An absent first key yields an empty sequence rather than throwing.
            if (this.TryGetValue(key1, out pointerDictionaryDictionary))
            {
                foreach (DictionaryKey<TKey2, TKey3> pointerDictionaryKey in this[key1].EnumerateKeys())
                {
                    yield return new DictionaryKey<TKey1, TKey2, TKey3>(key1, pointerDictionaryKey.Key1, pointerDictionaryKey.Key2);
                }
            }
        }

        public System.Collections.Generic.IEnumerable<DictionaryKey<TKey1, TKey2, TKey3>> EnumerateKeys(TKey1 key1, TKey2 key2)
        {
            Dictionary<TKey2, TKey3, TValue> pointerDictionaryDictionary;

            if (this.TryGetValue(key1, out pointerDictionaryDictionary))
            {
                foreach (DictionaryKey<TKey2, TKey3> pointerDictionaryKey in this[key1].EnumerateKeys(key2))
                {
                    yield return new DictionaryKey<TKey1, TKey2, TKey3>(key1, pointerDictionaryKey.Key1, pointerDictionaryKey.Key2);
                }
            }
        }

        /// <summary>
        /// Values come out grouped by first key, in the base dictionary's enumeration order.
        /// </summary>
        public System.Collections.Generic.IEnumerable<TValue> EnumerateValues()
        {
            foreach (Dictionary<TKey2, TKey3, TValue> pointerDictionaryKey23Values in this.Values)
            {
                foreach (TValue pointerDictionaryValue in pointerDictionaryKey23Values.EnumerateValues())
                {
                    yield return pointerDictionaryValue;
                }
            }
        }

        public System.Collections.Generic.IEnumerable<TValue> EnumerateValues(TKey1 key1)
        {
            Dictionary<TKey2, TKey3, TValue> pointerTypeKey2Dictionary;

            if (this.TryGetValue(key1, out pointerTypeKey2Dictionary))
            {
                foreach (TValue pointerTypeValue in pointerTypeKey2Dictionary.EnumerateValues())
                {
                    yield return pointerTypeValue;
                }
            }
        }

        public System.Collections.Generic.IEnumerable<TValue> EnumerateValues(TKey1 key1, TKey2 key2)
        {
            Dictionary<TKey2, TKey3, TValue> pointerTypeKey2Dictionary;

            if (this.TryGetValue(key1, out pointerTypeKey2Dictionary))
            {
                foreach (TValue pointerValue in pointerTypeKey2Dictionary.EnumerateValues(key2))
                {
                    yield return pointerValue;
                }
            }
        }

        /// <summary>
        /// Returns the inner dictionary's Count for key1, or 0 when key1 is absent.
        /// </summary>
        public Int32 GetCount(TKey1 key1)
        {
            Dictionary<TKey2, TKey3, TValue> pointerKey2Dictionary;

            if (this.TryGetValue(key1, out pointerKey2Dictionary))
            {
                return pointerKey2Dictionary.Count;
            }

            return 0;
        }

        public Int32 GetCount(TKey1 key1, TKey2 key2)
        {
            Dictionary<TKey2, TKey3, TValue> pointerKey2Dictionary;

            if (this.TryGetValue(key1, out pointerKey2Dictionary))
            {
                return pointerKey2Dictionary.GetCount(key2);
            }

            return 0;
        }

        /// <summary>
        /// Only the inner dictionary changes. The key1 entry stays even if it becomes empty, so
        /// Count still sums correctly while base.ContainsKey(key1) goes on reporting true.
        /// </summary>
        public Boolean Remove(TKey1 key1, TKey2 key2)
        {
            Dictionary<TKey2, TKey3, TValue> pointerKey2Dictionary;

            if (this.TryGetValue(key1, out pointerKey2Dictionary))
            {
                return pointerKey2Dictionary.Remove(key2);
            }

            return false;
        }

        public Boolean Remove(TKey1 key1, TKey2 key2, TKey3 key3)
        {
            Dictionary<TKey2, TKey3, TValue> pointerKey2Dictionary;

            if (this.TryGetValue(key1, out pointerKey2Dictionary))
            {
                return pointerKey2Dictionary.Remove(key2, key3);
            }

            return false;
        }

        /// <summary>
        /// On a miss at the first level, value is set to default(TValue) to fulfil the out
        /// contract, and false is returned.
        /// </summary>
        public Boolean TryGetValue(TKey1 key1, TKey2 key2, TKey3 key3, out TValue value)
        {
            Dictionary<TKey2, TKey3, TValue> pointerDictionaryDictionary;

            if (this.TryGetValue(key1, out pointerDictionaryDictionary))
            {
                return pointerDictionaryDictionary.TryGetValue(key2, key3, out value);
            }

            value = default(TValue);
            return false;
        }


        #endregion

    }
}
