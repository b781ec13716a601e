/*
 * Describes a named parameter with a text value, unit, quantity, description, comparison mode and
 * auto-increment flag, serialized to XML. Unit and Quantity are strings that may hold a Guid, and
 * UnitType and QuantityType cache the parsed Guid, kept in step with the string. TestCompatible
 * compares two parameters only when their Quantity strings match. It then turns each into a
 * BaseParameter through a QuantityManager, or its default, and passes both to
 * BaseParameter.Comparator.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace SelroLia.Model.Model3D
{
	[XmlType("TypeParameter")]
	public class TypeParameter
	{
		#region Свойства для класса TypeParameter

		/// <summary>
		/// The getters turn null into an empty string. With DefaultValue(""), XmlSerializer writes
		/// nothing for a null or empty name, and the same holds for the other string properties.
		/// </summary>
		[DefaultValue("")]
		public string Name
		{
			get
			{
				string res;
				if (this.m_Name != null)
					res = this.m_Name;
				else
					res = string.Empty;
				return res;
			}
			set { this.m_Name = value; }
		}

		[DefaultValue("")]
		public string Value
		{
			get
			{
				string res;
				if (this.m_Value != null)
					res = this.m_Value;
				else
					res = string.Empty;
				return res;
			}
			set { this.m_Value = value; }
		}

		// Единица измерения
		[DefaultValue("")]
		public string Unit
		{
			get { return (this.m_Unit != null) ? this.m_Unit : string.Empty; }
			set
			{
				this.m_Unit = value;
				// Clearing the cached Guid makes UnitType parse the new string on its next read.
				this.m_unitType = Guid.Empty;
			}
		}

		[DefaultValue("")]
		public string Description
		{
			get
			{
				string res;
				if (this.m_Description != null)
					res = this.m_Description;
				else
					res = string.Empty;
				return res;
			}
			set
			{
				this.m_Description = value;
			}
		}

		[XmlIgnore]  // записывается в Unit
		public Guid UnitType
		{
			get
			{
				// A non-empty cache is returned as it is; otherwise the string is parsed on every
				// read. Example: a Unit of "kg" fails to parse and gives Guid.Empty, while a Guid
				// string is parsed once and then cached.
				if ((m_unitType.Equals(Guid.Empty)) && (!Guid.TryParse(this.Unit, out this.m_unitType)))
					this.m_unitType = Guid.Empty;
				return this.m_unitType;
			}
			set
			{
				this.m_unitType = value;
				// The string form replaces Unit, so the value survives XML serialization, which
				// ignores UnitType itself.
				this.m_Unit = this.m_unitType.ToString();
			}
		}

		[DefaultValue("")]
		public string Quantity
		{
			get { return (this.m_Quantity != null) ? this.m_Quantity : string.Empty; }
			set
			{
				this.m_Quantity = value;
				this.m_quantityType = Guid.Empty;
			}
		}

		[XmlIgnore]  // записывается в Quantity
		public Guid QuantityType
		{
			get
			{
				if ((m_quantityType.Equals(Guid.Empty)) && (!Guid.TryParse(this.Quantity, out this.m_quantityType)))
					this.m_quantityType = Guid.Empty;
				return this.m_quantityType;
			}
			set
			{
				this.m_quantityType = value;
				this.m_Quantity = this.m_quantityType.ToString();
			}
		}

		/// <summary>
		/// Chooses the operator that BaseParameter.Comparator applies when this parameter is its
		/// first argument.
		/// </summary>
		[DefaultValue(ParameterInTestCompatibleTypes.NotUsed)]
		[XmlAttribute()]
		public ParameterInTestCompatibleTypes Compatible
		{
			get { return this.m_ParameterInTestCompatibleTypes; }
			set { this.m_ParameterInTestCompatibleTypes = value; }
		}

		[DefaultValue(false)]
		[XmlAttribute()]
		public bool AutoIncrement
		{
			get { return this.m_autoIncrement; }
			set { this.m_autoIncrement = value; }
		}
		#endregion

		#region Члены для класса TypeParameter

		string m_Name;
		string m_Description;
		string m_Value;
		ParameterInTestCompatibleTypes m_ParameterInTestCompatibleTypes;
		string m_Unit;
		string m_Quantity;
		Guid m_unitType;
		Guid m_quantityType;
		bool m_autoIncrement;
		#endregion

		#region Конструкторы класса TypeParameter

		public TypeParameter(string name, string value)
		{
			m_autoIncrement = false;
			this.m_Name = name;
			this.m_Value = value;
			this.m_Description = null;
			this.m_Unit = null;
			this.m_Quantity = null;
			this.m_ParameterInTestCompatibleTypes = ParameterInTestCompatibleTypes.NotUsed;
		}

		public TypeParameter()
		{
			this.m_Name = null;
			this.m_Description = null;
			this.m_Value = null;
			this.m_ParameterInTestCompatibleTypes = ParameterInTestCompatibleTypes.NotUsed;
			this.m_Unit = null;
			this.m_Quantity = null;

			this.m_autoIncrement = false;
		}
		#endregion

		#region Методы класса TypeParameter

		/// <summary>
		/// Unit and Quantity go through their setters, so the cached Guids are parsed again when
		/// read.
		/// </summary>
		public TypeParameter Copy()
		{
			TypeParameter _tpnew = new TypeParameter();
			// Name and Value are read through their getters, so a null there becomes an empty
			// string in the copy, while Description is copied as it is.
			_tpnew.m_Name = this.Name;
			_tpnew.m_Description = this.m_Description;
			_tpnew.m_Value = this.Value;
			_tpnew.Unit = this.Unit;
			_tpnew.Quantity = this.Quantity;
			_tpnew.m_ParameterInTestCompatibleTypes = this.m_ParameterInTestCompatibleTypes;
			_tpnew.m_autoIncrement = this.m_autoIncrement;
			return _tpnew;
		}

		public static bool TestCompatible(QuantityManager manager, TypeParameter a, TypeParameter b)
		{
			return a.TestCompatible(manager, b);
		}

		public bool TestCompatible(QuantityManager manager, TypeParameter b)
		{
			string _b_quantity = b.Quantity;
			// Compares the Quantity strings ordinally, with both empty when unset. A mismatch
			// returns false before any BaseParameter is created.
			if (string.Equals(this.Quantity, _b_quantity))
			{
				BaseParameter _bpa, _bpb;
				if (manager != null)
					_bpa = manager.CreateParameter(this);
				else
					_bpa = QuantityManager.DefaultCreateParameter(this);
				// If either conversion yields null, the parameters count as incompatible.
				if (_bpa != null)
				{
					if (manager != null)
						_bpb = manager.CreateParameter(b);
					else
						_bpb = QuantityManager.DefaultCreateParameter(b);
					if (_bpb != null)
						return BaseParameter.Comparator(_bpa, _bpb);
				}
			}
			return false;
		}
		#endregion

		#region дополнительные методы для класса параметров (данный регион можно редактировать)

		/// <summary>
		/// Uses the same conversion as TestCompatible: the given manager, or QuantityManager's
		/// default when the manager is null.
		/// </summary>
		internal BaseParameter GetParameter(QuantityManager manager)
		{
			BaseParameter result;
			if (manager != null)
				result = manager.CreateParameter(this);
			else
				result = QuantityManager.DefaultCreateParameter(this);
			return result;
		}
		#endregion дополнительные методы для класса параметров
	}
}
