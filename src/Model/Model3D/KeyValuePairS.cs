/*
 * A mutable, serializable key–value pair that raises PropertyChanged with Key or Value whenever
 * either one is set.
 */
using System;
using System.ComponentModel;
using SelroLia.Model.Model3D;

namespace SelroLia.Model.Model3D
{
	[Serializable()]
	public class KeyValuePairS<TKey, TValue> : INotifyPropertyChanged
	{
		static string KeyName = "Key";

		// Ключ
		public TKey Key
		{
			get { return m_Key; }
			set
			{
				m_Key = value;
				this.raise_PropertyChanged(this, new PropertyChangedEventArgs(KeyName));
			}
		}
		private TKey m_Key;

		static string ValueName = "Value";

		// Значение
		public TValue Value
		{
			get { return m_Value; }
			set
			{
				m_Value = value;
				this.raise_PropertyChanged(this, new PropertyChangedEventArgs(ValueName));
			}
		}
		private TValue m_Value;

		// Событие
		[field: NonSerialized]
		public virtual event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// The event's backing field is NonSerialized, so subscribers are not carried along when
		/// the pair is serialized. The handler is copied to a local before the null check.
		/// </summary>
		protected virtual void raise_PropertyChanged(object value0, PropertyChangedEventArgs value1)
		{
			PropertyChangedEventHandler handler = this.PropertyChanged;
			if (handler != null) handler(value0, value1);
		}

		public KeyValuePairS() { }

		/// <summary>
		/// Goes through the setters, so events fire, though nothing can be subscribed yet during
		/// construction.
		/// </summary>
		public KeyValuePairS(TKey key, TValue val)
		{
			this.Key = key;
			this.Value = val;
		}

		public void RaiseOnPropertyChanged(string propName)
		{
			this.raise_PropertyChanged(this, new PropertyChangedEventArgs(propName));
		}
	}
}
