/*
 * Keeps property values in a name-keyed dictionary that subclasses read and write through GetValue
 * and SetValue, raising PropertyChanged when a stored value changes. Clone builds a new instance
 * through the public parameterless constructor and fills it with per-value copies. BeginEdit
 * snapshots the values the same way, CancelEdit puts a copy of the snapshot back, and EndEdit
 * drops it. Every copy goes through the overridable GetClone.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Reflection;

namespace Mivimex.ComponentModel
{
	public class BindableObject : ICloneable, IEditableObject, INotifyPropertyChanged
	{
		protected TValue GetValue<TValue>(string propertyName)
		{
			return GetValue<TValue>(propertyName, true);
		}

		/// <summary>
		/// A missing name yields default(TValue) unless defaultIfNotFound is false, and a stored
		/// value of another type fails the cast.
		/// </summary>
		protected TValue GetValue<TValue>(string propertyName, bool defaultIfNotFound)
		{
			object propertyValue;

			if (_values.TryGetValue(propertyName, out propertyValue))
				return (TValue)propertyValue;

			if (!defaultIfNotFound)
				throw new KeyNotFoundException(propertyName);

			return default(TValue);
		}

		protected TValue GetValue<TValue>(string propertyName, TValue defaultValue)
		{
			object propertyValue;

			if (_values.TryGetValue(propertyName, out propertyValue))
				return (TValue)propertyValue;

			return defaultValue;
		}

		protected void SetValue<TValue>(string propertyName, TValue propertyValue)
		{
			SetValue(propertyName, propertyValue, true);
		}

		protected void SetValue<TValue>(string propertyName, TValue propertyValue, bool addIfNotFound)
		{
			object propertyValue0;
			bool isFound = _values.TryGetValue(propertyName, out propertyValue0);

			if (!addIfNotFound && !isFound)
				throw new KeyNotFoundException(propertyName);

			// Storing null deletes the entry, so a later GetValue sees it as missing. Storing null
			// for a name never stored changes nothing and raises no event.
			if (isFound && propertyValue == null)
			{
				_values.Remove(propertyName);
				OnPropertyChanged(propertyName);
				return;
			}

			// An equal value raises nothing: storing 5 over 5 is silent, while 5 over 4 replaces
			// the value and notifies.
			if (propertyValue != null && !(isFound && propertyValue.Equals((TValue)propertyValue0)))
			{
				_values[propertyName] = propertyValue;
				OnPropertyChanged(propertyName);
			}
		}

		public virtual object Clone()
		{
			Type type = this.GetType();

			// Only a public parameterless constructor qualifies. Subscribers and the edit snapshot
			// of this instance are not carried over to the copy.
			ConstructorInfo constructor = type.GetConstructor(new Type[0]);

			if (constructor == null)
			{
				var message = string.Format("{0} n'a pas de constructeur par défaut publique.", type.Name);
				throw new MissingMethodException(message);
			}

			BindableObject bindableObject = (BindableObject)constructor.Invoke(new object[0]);

			bindableObject._values = GetClones(_values);

			return bindableObject;
		}

		public virtual void BeginEdit()
		{
			// A second BeginEdit before EndEdit or CancelEdit keeps the first snapshot.
			if (_memento == null)
				_memento = GetClones(_values);
		}

		public virtual void CancelEdit()
		{
			// The snapshot is released once restored, so the next BeginEdit takes a fresh one. No
			// PropertyChanged is raised for the restored values.
			if (_memento != null)
				_values = GetClones(_memento);
			_memento = null;
		}

		public virtual void EndEdit()
		{
			_memento = null;
		}

		private Dictionary<string, object> GetClones(Dictionary<string, object> values)
		{
			Dictionary<string, object> clones = new Dictionary<string, object>();

			foreach (var pair in values)
				clones.Add(pair.Key, this.GetClone(pair.Value));

			return clones;
		}

		protected virtual object GetClone(object value)
		{
			if (value == null)
				return null;

			Type vt = value.GetType();

			// Boxed value types are returned unchanged. Reference types need ICloneable or a
			// public Clone method, otherwise copying throws.
			if (vt.IsValueType)
				return value;

			ICloneable c = value as ICloneable;

			if (c != null)
				return c.Clone();

			MethodInfo m = vt.GetMethod("Clone");

			if (m != null)
				return m.Invoke(value, null);

			var message = string.Format("Le type {0} n'est pas clonable.", vt.Name);
			throw new InvalidOperationException(message);
		}

		public virtual event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}

		private Dictionary<string, object> _values = new Dictionary<string, object>();
		private Dictionary<string, object> _memento;
	}
}
