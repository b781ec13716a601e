/*
 * Holds a single value of any type and raises PropertyChanged with Val when the value is replaced
 * through the property.
 */
using System;
using System.ComponentModel;

namespace SelroLia.Model.Model3D
{
	[Serializable()]
	public class WrapperS<TObj> : INotifyPropertyChanged
	{
		#region Внутренняя реализация

		private TObj m_obj;

		// Событие
		[field: NonSerialized]
		public virtual event PropertyChangedEventHandler PropertyChanged;
		#endregion

		#region Дополнительные методы

		/// <summary>
		/// NonSerialized on the event field keeps subscribers out of serialized data.
		/// </summary>
		protected virtual void raise_PropertyChanged(object value0, PropertyChangedEventArgs value1)
		{
			PropertyChangedEventHandler handler = this.PropertyChanged;
			if (handler != null) handler(value0, value1);
		}
		#endregion

		#region Доступ

		public TObj Val
		{
			get { return this.m_obj; }
			set
			{
				this.m_obj = value;
				this.raise_PropertyChanged(this, new PropertyChangedEventArgs("Val"));
			}
		}
		#endregion

		#region Конструкторы

		public WrapperS() { }

		/// <summary>
		/// The constructors write the field directly, so no event fires. The copy constructor
		/// shares a reference-type value rather than cloning it.
		/// </summary>
		public WrapperS(TObj obj)
		{
			this.m_obj = obj;
		}

		public WrapperS(WrapperS<TObj> wrap)
		{
			this.m_obj = wrap.m_obj;
		}
		#endregion

		#region Доп. методы

		public void RaiseOnPropertyChanged(string propName)
		{
			this.raise_PropertyChanged(this, new PropertyChangedEventArgs(propName));
		}
		#endregion
	}
}
