using System;
using System.Collections.Generic;

namespace Mivimex.Collections.Generic
{
    /// <summary>
    /// Represents a strongly typed collection of key/value pairs accessible by two separate keys.
    /// </summary>
    /// <typeparam name="TKey1">The type of keys in the dictionary on the 1st dimension.</typeparam>
    /// <typeparam name="TKey2">The type of keys in the dictionary on the 2nd dimension.</typeparam>
    /// <typeparam name="TValue">The type of values in the dictionary.</typeparam>
    public class Dictionary<TKey1, TKey2, TValue> : Dictionary<TKey1, Dictionary<TKey2, TValue>>
    {
        #region Fields

        /// <summary>
        /// The default equality comparer for the secondary dictionary.
        /// </summary>
        private IEqualityComparer<TKey2> _comparer2;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="Dictionary&lt;TKey1,TKey2,TValue&gt;"/> class.
        /// </summary>
        public Dictionary()
            : this(null, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Dictionary&lt;TKey1,TKey2,TValue&gt;"/> class.
        /// </summary>
        /// <param name="comparer1">The default equality comparer of the primary dictionary to use when comparing keys.</param>
        public Dictionary(IEqualityComparer<TKey1> comparer1)
            : this(comparer1, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Dictionary&lt;TKey1,TKey2,TValue&gt;"/> class.
        /// </summary>
        /// <param name="comparer1">The default equality comparer of the primary dictionary to use when comparing keys.</param>
        /// <param name="comparer2">The default equality comparer of the secondary dictionary to use when comparing keys.</param>
        public Dictionary(IEqualityComparer<TKey1> comparer1, IEqualityComparer<TKey2> comparer2)
            : base(comparer1)
        {
            // Applied only to inner dictionaries this class creates itself; null gives them the
            // default comparer. Inner dictionaries passed in through Add or the single-key setter
            // keep whatever comparer they already have.
            _comparer2 = comparer2;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the value associated with the specified key.
        /// </summary>
        /// <param name="key1">The key of the secondary dictionary whose value to get or set in the primary dictionary.</param>
        /// <returns>The dictionary associated with the specified key within the primary dictionary.</returns>
        public new Dictionary<TKey2, TValue> this[TKey1 key1]
        {
            get
            {
                return base[key1];
            }
            set
            {
                // Rejecting null here lets Count, ContainsValue and the enumerators dereference
                // every inner dictionary without checking.
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                base[key1] = value;
            }
        }

        /// <summary>
        /// Gets or sets the value associated with the specified keys.
        /// </summary>
        /// <param name="key1">The key in the primary dictionary whose value to get or set.</param>
        /// <param name="key2">The key in the secondary dictionary whose value to get or set.</param>
        /// <returns>The value associated with the specified keys.</returns>
        public TValue this[TKey1 key1, TKey2 key2]
        {
            get
            {
                Dictionary<TKey2, TValue> key2Values;
                // A null key1 makes TryGetValue throw ArgumentNullException first, so
                // key1.ToString() below never runs on a null reference.
                if (!TryGetValue(key1, out key2Values))
                {
                    throw new KeyNotFoundException(key1.ToString());
                }
                // A missing key2 throws KeyNotFoundException from the inner dictionary, so both
                // missing-key cases throw the same exception type.
                return key2Values[key2];
            }
            set
            {
                // The check must come before the inner dictionary is created. Otherwise a null
                // key2 would throw only after an empty inner dictionary had been stored under
                // key1.
                if (key2 == null)
                {
                    throw new ArgumentNullException("key2");
                }
                Dictionary<TKey2, TValue> key2Values;
                if (!TryGetValue(key1, out key2Values))
                {
                    // Inner dictionaries are created lazily, on the first value stored under a new
                    // key1.
                    base[key1] = key2Values = new Dictionary<TKey2, TValue>(_comparer2);
                }
                // Overwrites an existing value for the same key pair instead of throwing.
                key2Values[key2] = value;
            }
        }
        
        #endregion

        #region Methods

        /// <summary>
        /// Adds a collection of values to the dictionary with the specified primary key.
        /// </summary>
        /// <param name="key1">The key in the primary dictionary of the values to add.</param>
        /// <param name="value">The secondary dictionary with values to add to the primary dictionary.</param>
        /// <exception cref="ArgumentNullException"><paramref name="value"/> is null. </exception>
        /// <exception cref="ArgumentException">An element with Key = <paramref name="key1"/> already exists in the <see cref="Dictionary{TKey1,TKey2,TValue}"/>.</exception>
        public void Add(TKey1 key1, Dictionary<TKey2, TValue> value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }
            base.Add(key1, value);
        }

        /// <summary>
        /// Adds the specified value to the dictionary with the specified keys.
        /// </summary>
        /// <param name="key1">The key in the primary dictionary of the value to add.</param>
        /// <param name="key2">The key in the secondary dictionary of the value to add.</param>
        /// <param name="value">The value to add.</param>
        /// <exception cref="ArgumentNullException"><paramref name="key2"/> is null. </exception>
        /// <exception cref="ArgumentException">An element with Key = <paramref name="key2"/> already exists in the secondary dictionary associated with key <paramref name="key1"/> within the primary dictionary.</exception>
        public void Add(TKey1 key1, TKey2 key2, TValue value)
        {
            // Checked before creating the inner dictionary for the same reason as in the indexer
            // setter: a failed call must not leave an empty entry under key1.
            if (key2 == null)
            {
                throw new ArgumentNullException("key2");
            }
            Dictionary<TKey2, TValue> key2Values;
            if (!TryGetValue(key1, out key2Values))
            {
                base[key1] = key2Values = new Dictionary<TKey2, TValue>(_comparer2);
            }
            // A duplicate key2 throws ArgumentException here. In that case the inner dictionary
            // already existed, so nothing new is left behind.
            key2Values.Add(key2, value);
        }

        /// <summary>
        /// Determines whether the dictionary contains the specified keys.
        /// </summary>
        /// <param name="key1">The key in the primary dictionary to locate.</param>
        /// <param name="key2">The key in the secondary dictionary to locate.</param>
        /// <returns>true if the dictionary contains an element with the specified keys; otherwise, false.</returns>
        public bool ContainsKey(TKey1 key1, TKey2 key2)
        {
            Dictionary<TKey2, TValue> key2Values;
            // If key1 is missing, this short-circuits to false without looking at key2.
            return TryGetValue(key1, out key2Values) && key2Values.ContainsKey(key2);
        }

        /// <summary>
        /// Determines whether the dictionary contains a specific value.
        /// </summary>
        /// <param name="value">The value to locate in the dictionary.</param>
        /// <returns>true if the <see cref="Dictionary{TKey1,TKey2,TValue}"/> contains an element with the specified value; otherwise, false.</returns>
        public bool ContainsValue(TValue value)
        {
            // This is a linear scan over every inner dictionary, so its cost grows with the total
            // number of stored values.
            foreach (Dictionary<TKey2, TValue> key2Values in Values)
            {
                if (key2Values.ContainsValue(value))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Gets the number of key/value pairs contained within the dictionary.
        /// </summary>
        /// <returns>The number of key/value pairs contained within the dictionary.</returns>
        /// <seealso cref="GetCount(TKey1)"/>
        public new int Count
        {
            get
            {
                // Hides the base Count, which counts primary keys only. For {a:{x,y}, b:{z}} this
                // returns 3, but through a base-typed reference Count gives 2. Empty inner
                // dictionaries add 0.
                int count = 0;
                foreach (Dictionary<TKey2, TValue> key2Values in Values)
                {
                    count += key2Values.Count;
                }
                return count;
            }
        }

        /// <summary>
        /// Returns an enumerator that iterates through the keys of the dictionary.
        /// </summary>
        /// <returns>An enumerator that can be used to iterate through the keys of the dictionary.</returns>
        public IEnumerable<DictionaryKey<TKey1, TKey2>> EnumerateKeys()
        {
            // The iterator runs lazily. Adding or removing entries while it is being enumerated
            // makes the underlying Dictionary enumerator throw InvalidOperationException.
            foreach (TKey1 key1 in Keys)
            {
                foreach (TKey2 key2 in base[key1].Keys)
                {
                    yield return new DictionaryKey<TKey1, TKey2>(key1, key2);
                }
            }
        }

        /// <summary>
        /// Returns an enumerator that iterates through the keys of the dictionary for the specified key in the primary dictionary.
        /// </summary>
        /// <returns>An enumerator that can be used to iterate through the keys of the dictionary for the specified key in the primary dictionary.</returns>
        public IEnumerable<DictionaryKey<TKey1, TKey2>> EnumerateKeys(TKey1 key1)
        {
            Dictionary<TKey2, TValue> key2Values;
            // Because this is an iterator, the lookup runs on the first MoveNext, not at the call.
            // A missing key1 yields an empty sequence.
            if (TryGetValue(key1, out key2Values))
            {
                foreach (TKey2 key2 in key2Values.Keys)
                {
                    yield return new DictionaryKey<TKey1, TKey2>(key1, key2);
                }
            }
        }

        /// <summary>
        /// Returns an enumerator that iterates through the values of the dictionary.
        /// </summary>
        /// <returns>An enumerator that can be used to iterate through the values of the dictionary.</returns>
        public IEnumerable<TValue> EnumerateValues()
        {
            foreach (Dictionary<TKey2, TValue> key2Values in Values)
            {
                foreach (TValue value in key2Values.Values)
                {
                    yield return value;
                }
            }
        }

        /// <summary>
        /// Returns an enumerator that iterates through the values of the dictionary for the specified key in the primary dictionary.
        /// </summary>
        /// <returns>An enumerator that can be used to iterate through the values of the dictionary for the specified key in the primary dictionary.</returns>
        public IEnumerable<TValue> EnumerateValues(TKey1 key1)
        {
            Dictionary<TKey2, TValue> key2Values;
            // A missing key1 yields an empty sequence rather than throwing. Any exception for a
            // null key1 is deferred until enumeration starts.
            if (TryGetValue(key1, out key2Values))
            {
                foreach (TValue value in key2Values.Values)
                {
                    yield return value;
                }
            }
        }

        /// <summary>
        /// Gets the number of key/value pairs contained within the dictionary for the specified key in the primary dictionary.
        /// </summary>
        /// <returns>The number of key/value pairs contained within the dictionary for the specified key in the primary dictionary.</returns>
        /// <seealso cref="Count"/>
        public int GetCount(TKey1 key1)
        {
            Dictionary<TKey2, TValue> key2Values;
            // Returns 0 for a missing key1, the same as for a key1 whose inner dictionary is
            // empty.
            if (TryGetValue(key1, out key2Values))
            {
                return key2Values.Count;
            }
            return 0;
        }

        /// <summary>
        /// Removes the value with the specified keys from the dictionary.
        /// </summary>
        /// <param name="key1">The key in the primary dictionary of the element to remove.</param>
        /// <param name="key2">The key in the secondary dictionary of the element to remove.</param>
        /// <returns>true if the element is successfully removed; otherwise, false. This method also returns false if key was not found in the dictionary.</returns>
        public bool Remove(TKey1 key1, TKey2 key2)
        {
            Dictionary<TKey2, TValue> key2Values;
            // Removing the last key2 leaves the emptied inner dictionary in place. The base
            // ContainsKey(key1) still returns true afterwards, and GetCount(key1) returns 0.
            return TryGetValue(key1, out key2Values) && key2Values.Remove(key2);
        }

        /// <summary>
        /// Gets the value associated with the specified keys.
        /// </summary>
        /// <param name="key1">The key in the primary dictionary of the value to get.</param>
        /// <param name="key2">The key in the secondary dictionary of the value to get.</param>
        /// <param name="value">When this method returns, contains the object from the dictionary that has the specified key, or the default value of the type if the operation failed.</param>
        /// <returns>true if the <see cref="Dictionary{TKey1,TKey2,TValue}"/> contains an element with the specified key; otherwise, false.</returns>
        public bool TryGetValue(TKey1 key1, TKey2 key2, out TValue value)
        {
            Dictionary<TKey2, TValue> key2Values;
            // This call binds to the base two-argument TryGetValue, which looks up the inner
            // dictionary. It does not recurse into this method.
            if (TryGetValue(key1, out key2Values))
            {
                return key2Values.TryGetValue(key2, out value);
            }
            // When key1 is missing, the out value must still be assigned, so it gets
            // default(TValue), matching what the inner TryGetValue gives for a missing key2.
            value = default(TValue);
            return false;
        }

        #endregion
    }
}
