/*
 * Keeps a set of function templates, each a record of a name, a coordinate system, three
 * expression strings, a Start–End interval and two flags, and loads and saves the set as one XML
 * file. The manager holds the templates in an observable collection plus a dictionary keyed by ID.
 * FindTemplate, Empty and IsEqual read only the dictionary, so UpdateMapTemplates must run after
 * the collection changes. Change tracking deep-copies the whole set into a snapshot and later
 * compares that snapshot with the current set, template by template.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

#region Using Model3D
using SelroLia.Model.Model3D;
#endregion

namespace SelroLia.FunctionTemplates
{
	#region FunctionTemplate

	[XmlType("Template")]
	public class FunctionTemplate : INotifyPropertyChanged
	{
		#region Member names to call to property changed event
		/// <summary>
		/// Each static string holds the exact name of the property after it, so listeners get the
		/// real property name. Renaming a property means changing its string too.
		/// </summary>
		static string IDName = "ID";

		[XmlAttribute()]
		public Guid ID
		{
			get
			{
				return _ID;
			}
			set
			{
				_ID = value;
				RaiseOnPropertyChanged(IDName);
			}
		}
		Guid _ID;

		static string CoordinateSystemType = "CoordinateSystem";

		/// <summary>
		/// XmlSerializer leaves this attribute out when it equals Cartesian, and leaves the field
		/// null when the attribute is absent. UpdateMapTemplates then restores Cartesian.
		/// </summary>
		[DefaultValue("Cartesian")]
		[XmlAttribute()]
		public string CoordinateSystem
		{
			get
			{
				return _coordinateSystem;
			}
			set
			{
				_coordinateSystem = value;
				RaiseOnPropertyChanged(CoordinateSystemType);
			}
		}
		string _coordinateSystem;

		static string FunctionName = "Name";

		[XmlAttribute()]
		public string Name
		{
			get
			{
				return _name;
			}
			set
			{
				_name = value;
				RaiseOnPropertyChanged(FunctionName);
			}
		}
		string _name;

		static string ExpressionX = "X";

		[XmlAttribute()]
		public string X
		{
			get
			{
				return _expressionX;
			}
			set
			{
				_expressionX = value;
				RaiseOnPropertyChanged(ExpressionX);
			}
		}
		string _expressionX;

		static string ExpressionY = "Y";

		[XmlAttribute()]
		public string Y
		{
			get
			{
				return _expressionY;
			}
			set
			{
				_expressionY = value;
				RaiseOnPropertyChanged(ExpressionY);
			}
		}
		string _expressionY;

		static string ExpressionZ = "Z";

		[XmlAttribute()]
		public string Z
		{
			get
			{
				return _expressionZ;
			}
			set
			{
				_expressionZ = value;
				RaiseOnPropertyChanged(ExpressionZ);
			}
		}
		string _expressionZ;

		static string IntervalStart = "Start";

		[XmlAttribute()]
		public double Start
		{
			get
			{
				return _intervalStart;
			}
			set
			{
				_intervalStart = value;
				RaiseOnPropertyChanged(IntervalStart);
			}
		}
		double _intervalStart;

		static string IntervalEnd = "End";

		[XmlAttribute()]
		public double End
		{
			get
			{
				return _intervalEnd;
			}
			set
			{
				_intervalEnd = value;
				RaiseOnPropertyChanged(IntervalEnd);
			}
		}
		double _intervalEnd;

		static string IsClosed = "Closed";

		[XmlAttribute()]
		public bool Closed
		{
			get
			{
				return _isClosed;
			}
			set
			{
				_isClosed = value;
				RaiseOnPropertyChanged(IsClosed);
			}
		}
		bool _isClosed;

		static string IsSystem = "System";

		[XmlAttribute()]
		public bool System
		{
			get
			{
				return _isSystem;
			}
			set
			{
				_isSystem = value;
				RaiseOnPropertyChanged(IsSystem);
			}
		}
		bool _isSystem;
		#endregion

		#region ichanged

		public virtual event PropertyChangedEventHandler PropertyChanged;

		protected virtual void raise_PropertyChanged(object value0, PropertyChangedEventArgs value1)
		{
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null) handler(value0, value1);
		}

		public void RaiseOnPropertyChanged(string propName)
		{
			raise_PropertyChanged(this, new PropertyChangedEventArgs(propName));
		}
		#endregion

		#region Other methods

		/// <summary>
		/// XmlSerializer also calls this constructor, so a loaded template first gets a fresh Guid,
		/// which its ID attribute then overwrites.
		/// </summary>
		public FunctionTemplate()
		{
			ID = Guid.NewGuid();
		}

		/// <summary>
		/// The new ID lets the copy join the same manager without clashing in its map.
		/// </summary>
		public FunctionTemplate Copy()
		{
			FunctionTemplate copy = GetExactCopy();
			copy.ID = Guid.NewGuid();
			return copy;
		}

		/// <summary>
		/// Assigns this template's backing fields through the setters. The Guid made by the
		/// constructor is replaced by this template's ID.
		/// </summary>
		public FunctionTemplate GetExactCopy()
		{
			FunctionTemplate funcTemplate_0 = new FunctionTemplate();
			funcTemplate_0.ID = this._ID;
			funcTemplate_0.Name = this._name;
			funcTemplate_0.CoordinateSystem = this._coordinateSystem;
			funcTemplate_0.X = this._expressionX;
			funcTemplate_0.Y = this._expressionY;
			funcTemplate_0.Z = this._expressionZ;
			funcTemplate_0.Start = this._intervalStart;
			funcTemplate_0.End = this._intervalEnd;
			funcTemplate_0.Closed = this._isClosed;
			funcTemplate_0.System = this._isSystem;
			return funcTemplate_0;
		}

		/// <summary>
		/// Compares all ten fields. Doubles use Equals, so two NaN Start values count as equal
		/// where == would not. A null argument gives false.
		/// </summary>
		public bool op_Equality(FunctionTemplate otherStd)
		{
			bool result = false;
			if (object.ReferenceEquals(otherStd, null))
				return false;
			if (object.ReferenceEquals(otherStd, this))
				return true;
			if (otherStd._ID == this._ID &&
				otherStd._coordinateSystem == this._coordinateSystem &&
				otherStd._name == this._name &&
				otherStd._expressionX == this._expressionX &&
				otherStd._expressionY == this._expressionY &&
				otherStd._expressionZ == this._expressionZ &&
				otherStd._intervalStart.Equals(this._intervalStart) &&
				otherStd._intervalEnd.Equals(this._intervalEnd) &&
				otherStd._isClosed == this._isClosed &&
				otherStd._isSystem == this._isSystem)
				result = true;
			return result;
		}
		#endregion
	}
	#endregion

	#region FunctionTemplateS

	[XmlRoot("FunctionTemplates")]
	public class FunctionTemplatesManager
	{
		#region FunctionTemplates

		[XmlArray("Templates")]
		public ObservableCollection<FunctionTemplate> FunctionTemplates
		{
			get { return _functionTemplates; }
			set
			{
				if (value == null)
					throw new NullReferenceException();
				_functionTemplates = value;
				UpdateMapTemplates();
			}
		}
		Dictionary<Guid, FunctionTemplate> _functionTemplatesMap = new Dictionary<Guid, FunctionTemplate>();
		ObservableCollection<FunctionTemplate> _functionTemplates = new ObservableCollection<FunctionTemplate>();

		[XmlIgnore]
		public bool Empty
		{
			get
			{
				// Counts the map, not the collection. Templates added straight to
				// FunctionTemplates are not counted until UpdateMapTemplates runs.
				return _functionTemplatesMap.Count == 0;
			}
		}
		FunctionTemplatesManager _rollBackState;
		#endregion

		#region Constructor

		/// <summary>
		/// XmlSerializer uses this constructor too. A loaded manager's snapshot is therefore the
		/// empty set, and the manager reports changes until CreateRollBackPoint is called.
		/// </summary>
		public FunctionTemplatesManager()
		{
			_rollBackState = GetExactCopy();
		}
		#endregion

		#region Constructors

		/// <summary>
		/// GetExactCopy uses this constructor to build a manager without a snapshot. Calling the
		/// public constructor there would make it call GetExactCopy again without end.
		/// </summary>
		FunctionTemplatesManager(bool createRollBack)
		{
			if (createRollBack)
				_rollBackState = GetExactCopy();
		}
		#endregion

		#region Methods of data-class

		public FunctionTemplate FindTemplate(Guid id)
		{
			FunctionTemplate _funct_0 = null;
			// Guid.Empty is never looked up and gives null, the same as a missing ID.
			if (!id.Equals(Guid.Empty))
			{
				_funct_0 = null;
				if (_functionTemplatesMap.TryGetValue(id, out _funct_0))
					return _funct_0;
			}
			return null;
		}
		#endregion

		#region Other methods

		public FunctionTemplatesManager GetExactCopy()
		{
			// The copy's map is built from the copied templates, so FindTemplate and Empty work on
			// it at once.
			FunctionTemplatesManager manager_0 = new FunctionTemplatesManager(false);
			// The templates keep their IDs, which lets IsEqual pair each copy with its original.
			ObservableCollection<FunctionTemplate> src_1 = new ObservableCollection<FunctionTemplate>();
			foreach (FunctionTemplate funcTemplates_0 in _functionTemplates)
				src_1.Add(funcTemplates_0.GetExactCopy());
			manager_0._functionTemplates = src_1;
			foreach (FunctionTemplate funcTemplates_1 in src_1)
				manager_0._functionTemplatesMap[funcTemplates_1.ID] = funcTemplates_1;
			return manager_0;
		}


		public void CreateRollBackPoint()
		{
			_rollBackState = GetExactCopy();
		}

		/// <summary>
		/// Equal when the counts match and each of this manager's templates is found by ID in
		/// otherManager's map with equal fields. Example: this manager has A and B, the other has A
		/// and an edited B. The counts are 2 and 2, A passes and B fails, so the result is false.
		/// </summary>
		public bool IsEqual(FunctionTemplatesManager otherManager)
		{
			if (_functionTemplates.Count != otherManager._functionTemplates.Count)
				return false;
			foreach (FunctionTemplate functemp_0 in _functionTemplates)
			{
				Guid _id_0 = functemp_0.ID;
				FunctionTemplate funcTemp_0 = otherManager.FindTemplate(_id_0);
				if (funcTemp_0 == null)
					return false;
				if (funcTemp_0.op_Equality(functemp_0) == false)
					return false;
			}
			return true;
		}

		/// <summary>
		/// True when the templates differ from the snapshot. The snapshot's templates are matched
		/// through this manager's own map, so that map must be current.
		/// </summary>
		public bool IsAnyChangedSinceRollBackPoint()
		{
			// Only managers built by GetExactCopy lack a snapshot, and they report no change.
			if (_rollBackState == null)
				return false;
			return !_rollBackState.IsEqual(this);
		}

		public void UpdateMapTemplates()
		{
			// The map is rebuilt from scratch. Add throws ArgumentException when two templates
			// share an ID, which leaves only the templates before the duplicate in the map.
			_functionTemplatesMap.Clear();
			foreach (FunctionTemplate funcTempl_0 in _functionTemplates)
			{
				if (funcTempl_0.CoordinateSystem == null)
					funcTempl_0.CoordinateSystem = "Cartesian";
				_functionTemplatesMap.Add(funcTempl_0.ID, funcTempl_0);
			}
		}

		public static FunctionTemplate NewFunctionTemplate()
		{
			return new FunctionTemplate();
		}

		public static FunctionTemplatesManager LoadFromFile(string filePath)
		{
			XmlReader xreader = null;
			FunctionTemplatesManager functempman = null;
			XmlSerializer xmlSerializer = null;
			xreader = null;
			try
			{
				// FromTypes returns one serializer per type given, so index 0 is the serializer
				// for this class.
				xmlSerializer = XmlSerializer.FromTypes(new Type[] { typeof(FunctionTemplatesManager) })[0];
			}
			catch(Exception)
			{
				throw;
			}
			try
			{
				xreader = XmlReader.Create(filePath);
				functempman = ((FunctionTemplatesManager)xmlSerializer.Deserialize(xreader));
				xreader.Close();
				// The map is rebuilt here so that FindTemplate, Empty and IsEqual see the loaded
				// templates. On any failure the reader is closed if it was opened, and the
				// exception reaches the caller.
				if (functempman != null)
					functempman.UpdateMapTemplates();
			}
			catch (Exception)
			{
				if ((xreader != null))
					xreader.Close();
				throw;
			}
			return functempman;
		}

		public bool SaveToFile(string filePath)
		{
			XmlWriter xwriter = null;
			XmlSerializer xmlSerializer = null;
			xwriter = null;
			try
			{
				xmlSerializer = XmlSerializer.FromTypes(new Type[] { typeof(FunctionTemplatesManager) })[0];
			}
			catch (Exception)
			{
				throw;
			}
			try
			{
				XmlWriterSettings xmlSet = new XmlWriterSettings();
				xmlSet.Indent = true;
				xmlSet.Encoding = Encoding.UTF8;
				// With CheckCharacters off, the writer emits characters that XML disallows instead
				// of throwing.
				xmlSet.CheckCharacters = false;
				FileInfo fileInfo = new FileInfo(filePath);
				// An existing file is made writable and deleted first, so a read-only target does
				// not block the save.
				if ((fileInfo.Exists))
				{
					fileInfo.IsReadOnly = false;
					fileInfo.Delete();
				}
				xwriter = XmlWriter.Create(filePath, xmlSet);
				xmlSerializer.Serialize(xwriter, this);
				xwriter.Close();
			}
			catch (Exception)
			{
				if ((xwriter != null))
					xwriter.Close();
				throw;
			}
			// Errors close the writer and propagate, so the only value ever returned is true.
			return true;
		}
		#endregion
	}
	#endregion

	#region FunctionTemplatesDialogManager

	public class FunctionTemplatesDialogManager : DialogManagerBase
	{
		protected string _viewerMethod;

		public FunctionTemplatesDialogManager() { }

		#region дополнительные методы для менеджера диалогов (данный регион можно редактировать)

		protected override void InitPaths()
		{
		}

		#endregion дополнительные методы для менеджера диалогов
	}
	#endregion
}
