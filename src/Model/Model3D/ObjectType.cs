/*
 * Models a tree of type nodes for XML serialization, where each node holds parameters, compatible
 * type and track ids, and child nodes. Children point back to their parent through ParentType,
 * which is not serialized and is set by the Children setter and by AddChildren. Lookups of
 * compatible types and tracks climb toward the root until they find a node with a non-empty list.
 * Parameter lookups climb only while UsedParentParameters is true. TestCompatible combines both:
 * it finds the nearest listed ancestor of the other node, then checks each shared parameter pair.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

namespace SelroLia.Model.Model3D
{
	[XmlTypeAttribute("TypeNodeData")]
	public class ObjectType
	{
		public ObjectType()
		{
			m_Style = DrawType.Default;
			m_ParentType = null;
			m_UsedParentParameters = false;
			m_Title = null;
			m_ObjectName = null;
			m_Icon = null;
			m_Comment = null;
			m_parameters_list = new List<TypeParameter>();
			m_parameters = new Dictionary<int, TypeParameter>();
			m_compatible_types = new List<Guid>();
			m_compatible_tracks = new List<Guid>();
			m_children = new List<ObjectType>();
		}

		[XmlAttribute]
		public Guid Type
		{
			get { return m_Type; }
			set { m_Type = value; }
		}

		public DrawType Style
		{
			get { return m_Style; }
			set { m_Style = value; }
		}

		[XmlIgnore]
		public ObjectType ParentType
		{
			get { return m_ParentType; }
			set { m_ParentType = value; }
		}

		[XmlAttribute("UsedParentParameters")]
		[System.ComponentModel.DefaultValue(false)]
		public bool UsedParentParameters
		{
			get { return m_UsedParentParameters; }
			set { m_UsedParentParameters = value; }
		}

		[XmlAttribute("CanInsertInMidTrack")]
		[System.ComponentModel.DefaultValue(false)]
		public bool InsertInMidTrack
		{
			get { return m_CanInsertInMidTrack; }
			set { m_CanInsertInMidTrack = value; }
		}

		[System.ComponentModel.DefaultValue("")]
		public string Title
		{
			get { return m_Title != null ? m_Title : ""; }
			set { m_Title = value; }
		}

		[System.ComponentModel.DefaultValue("")]
		public string ObjectName
		{
			get { return m_ObjectName != null ? m_ObjectName : ""; }
			set { m_ObjectName = value; }
		}

		[System.ComponentModel.DefaultValue("")]
		public string Icon
		{
			get { return m_Icon != null ? m_Icon : ""; }
			set { m_Icon = value; }
		}

		[System.ComponentModel.DefaultValue("")]
		public string Comment
		{
			get { return m_Comment != null ? m_Comment : ""; }
			set { m_Comment = value; }
		}

		[XmlIgnore]
		public Dictionary<int, TypeParameter> Parameters
		{
			get
			{
				// Rebuilds the keyed cache from the list when the cache is empty or its count
				// differs from the list's, keying each parameter by the hash of its name; two
				// parameters with the same name make Add throw. An in-place edit of the list that
				// keeps the count unchanged keeps the old cache.
				if (m_parameters.Count == 0 || m_parameters.Count != m_parameters_list.Count)
				{
					m_parameters = new Dictionary<int, TypeParameter>();
					foreach (TypeParameter param in m_parameters_list)
					{
						m_parameters.Add(param.Name.GetHashCode(), param);
					}
				}
				return m_parameters;
			}
		}

		[XmlArray("Parameters"), XmlArrayItem("Parameter")]
		public List<TypeParameter> ParametersAsList
		{
			get { return m_parameters_list; }
			set {
				m_parameters_list = value;
				// Clearing the cache makes the next Parameters read rebuild it from the new list.
				m_parameters.Clear();
			}
		}

		[XmlArray("CompatibleTypes")]
		public List<Guid> CompatibleTypes
		{
			get { return m_compatible_types; }
			set { m_compatible_types = value; }
		}

		[XmlArray("CompatibleTracks")]
		public List<Guid> CompatibleTracks
		{
			get { return m_compatible_tracks; }
			set { m_compatible_tracks = value; }
		}

		[XmlArray("Children")]
		public List<ObjectType> Children
		{
			get { return m_children; }
			set {
				// Assigning the list re-points each child's ParentType to this node; a null list
				// throws in the loop below.
				m_children = value;
				foreach (ObjectType node in value)
					node.m_ParentType = this;
			}
		}

		/// <summary>
		/// The copy gets a fresh Guid and no parent, so it is a distinct new type. Parameters are
		/// copied one by one and assigned through ParametersAsList, which resets the cache. With
		/// bChildren true the whole subtree is copied recursively, and AddChildren reparents each
		/// copied child.
		/// </summary>
		public ObjectType Copy(bool bChildren)
		{
			ObjectType copy = new ObjectType();
			copy.m_Type = Guid.NewGuid();
			copy.m_Style = this.m_Style;
			copy.m_ParentType = null;
			// Reading through the getters turns null strings into empty strings on the copy.
			copy.m_Title = this.Title;
			copy.m_Comment = this.Comment;
			copy.m_Icon = this.Icon;
			copy.m_ObjectName = this.ObjectName;
			copy.m_UsedParentParameters = this.m_UsedParentParameters;
			copy.m_CanInsertInMidTrack = this.m_CanInsertInMidTrack;
			foreach (Guid track in this.m_compatible_tracks)
				copy.AddCompatibleTrack(track);

			foreach (Guid type in this.m_compatible_types)
				copy.AddCompatibleType(type);

			List<TypeParameter> typeParameterList = new List<TypeParameter>();

			foreach (TypeParameter param in this.m_parameters_list)
				typeParameterList.Add(param.Copy());

			copy.ParametersAsList = typeParameterList;
			if (bChildren)
			{
				foreach (ObjectType child in m_children)
					copy.AddChildren(child.Copy(true));
			}
			return copy;
		}

		public static bool TestCompatible(QuantityManager manager, ObjectType a, ObjectType b)
		{
			return a.TestCompatible(manager, b);
		}

		/// <summary>
		/// Returns false when b is null, or when neither this node nor any ancestor lists
		/// compatible types. Otherwise it climbs from b toward the root and stops at the first node
		/// whose Type is listed; for example, if only b's grandparent is listed, the grandparent's
		/// own and inherited parameters are used. This node's compatibility-relevant parameters are
		/// compared with them by key, and keys missing on the other side are ignored.
		/// </summary>
		public bool TestCompatible(QuantityManager manager, ObjectType b)
		{
			bool bResult = false;
			List<Guid> compatible_types = this.GetAllCompatibleTypes();
			if (compatible_types.Count > 0)
			{
				ObjectType type = b;
				if (b != null)
				{
					do
					{
						if (compatible_types.Contains(type.m_Type))
						{
							bResult = true;
							Dictionary<int, TypeParameter> parameters = this.GetAllParameters(true);
							Dictionary<int, TypeParameter> parameters2 = type.GetAllParameters(false);
							foreach (var pair in parameters)
							{
								TypeParameter parameter2 = null;
								if (parameters2.TryGetValue(pair.Key, out parameter2))
								{
									if (!pair.Value.TestCompatible(manager, parameter2))
									{
										bResult = false;
										break;
									}
								}
							}
							// Only the first matching node up b's chain is checked; a failed
							// parameter test does not go on to higher ancestors.
							break;
						}
						type = type.m_ParentType;
					}
					while (type != null);
				}
			}
			return bResult;
		}

		/// <summary>
		/// Uses the track list of the nearest node, from this one upward, that has a non-empty
		/// list; if no node has one, the result is false.
		/// </summary>
		public bool TestTrackCompatible(Guid track)
		{
			bool result;
			List<Guid> compatible_types = this.GetAllCompatibleTracks();
			if (compatible_types.Count == 0)
				result = false;
			else
			{
				result = compatible_types.Contains(track);
			}
			return result;
		}

		/// <summary>
		/// ObjectType does not override Equals, so Contains compares references and the same node
		/// instance is added only once.
		/// </summary>
		public bool AddChildren(ObjectType child)
		{
			if (!this.m_children.Contains(child))
			{
				child.m_ParentType = this;
				this.m_children.Add(child);
				return true;
			}
			return false;
		}

		public TypeParameter GetParameter(string name)
		{
			TypeParameter parameter = null;

			// A null name throws here; the key is the string hash, matching how Parameters builds
			// its keys.
			if (Parameters.TryGetValue(name.GetHashCode(), out parameter))
			{
				return parameter;
			}

			return null;
		}

		/// <summary>
		/// A parameter declared on a node hides a parent's parameter with the same key. The walk
		/// goes up only while UsedParentParameters is true. With bForTestCompatible set, parameters
		/// whose Compatible is NotUsed are skipped.
		/// </summary>
		public Dictionary<int, TypeParameter> GetAllParameters(bool bForTestCompatible)
		{
			ObjectType node;
			Dictionary<int, TypeParameter> dictionary = new Dictionary<int, TypeParameter>();
			node = this;
			do
			{
				foreach (var pair in node.Parameters)
				{
					if ((!bForTestCompatible || pair.Value.Compatible != ParameterInTestCompatibleTypes.NotUsed) && !dictionary.ContainsKey(pair.Key))
					{
						dictionary.Add(pair.Key, pair.Value);
					}
				}
				if (node.m_UsedParentParameters)
					node = node.m_ParentType;
				else
					node = null;

			}
			while (node != null);
			return dictionary;
		}

		/// <summary>
		/// Collects only inherited parameters that this node does not declare itself, with nearer
		/// ancestors winning on duplicate keys. The result is empty when UsedParentParameters is
		/// false or there is no parent.
		/// </summary>
		public Dictionary<int, TypeParameter> GetParentsParameters()
		{
			ObjectType type;
			Dictionary<int, TypeParameter> dictionary = new Dictionary<int, TypeParameter>();

			if (m_UsedParentParameters)
				type = m_ParentType;
			else
				type = null;

			if (type != null)
			{
				do
				{
					foreach (var pair in type.Parameters)
					{
						if (!this.Parameters.ContainsKey(pair.Key) && !dictionary.ContainsKey(pair.Key))
						{
							dictionary.Add(pair.Key, pair.Value);
						}
					}
					if (type.m_UsedParentParameters)
						type = type.m_ParentType;
					else
						type = null;

				}
				while (type != null);
			}
			return dictionary;
		}

		/// <summary>
		/// This walk ignores UsedParentParameters. The first node from this one upward with a
		/// non-empty list supplies the whole list, and lists are never merged. The returned list is
		/// that node's own instance, so changing it changes the node; only the empty fallback is a
		/// new list.
		/// </summary>
		public List<Guid> GetAllCompatibleTypes()
		{
			ObjectType type = this;
			while (type != null)
			{
				if (type.m_compatible_types.Count != 0)
					break;

				type = type.m_ParentType;
			}

			List<Guid> list;
			if (type != null)
			{
				list = type.m_compatible_types;
			}
			else
			{
				list = new List<Guid>();

			}
			return list;
		}

		/// <summary>
		/// Same lookup as GetAllCompatibleTypes, applied to track ids.
		/// </summary>
		public List<Guid> GetAllCompatibleTracks()
		{
			ObjectType type = this;
			while (type != null)
			{
				if (type.m_compatible_tracks.Count != 0)
					break;

				type = type.m_ParentType;
			}
			List<Guid> list;
			if (type != null)
			{
				list = type.m_compatible_tracks;
			}
			else
			{
				list = new List<Guid>();
			}
			return list;
		}

		/// <summary>
		/// Returns false and leaves the list unchanged when the id is already present.
		/// </summary>
		public bool AddCompatibleType(Guid type)
		{
			if (!this.m_compatible_types.Contains(type))
			{
				this.m_compatible_types.Add(type);
				return true;
			}
			return false;
		}

		public bool RemoveCompatibleType(Guid type)
		{
			return this.m_compatible_types.Remove(type);
		}

		public void RemoveAllCompatibleType()
		{
			this.m_compatible_types.Clear();
		}

		/// <summary>
		/// Returns false and leaves the list unchanged when the id is already present.
		/// </summary>
		public bool AddCompatibleTrack(Guid Type)
		{
			if (!m_compatible_tracks.Contains(Type))
			{
				this.m_compatible_tracks.Add(Type);
				return true;
			}
			return false;
		}

		public bool RemoveCompatibleTrack(Guid Type)
		{
			return this.m_compatible_tracks.Remove(Type);
		}

		public void RemoveAllCompatibleTrack()
		{
			this.m_compatible_tracks.Clear();
		}

		private Guid m_Type;
		private DrawType m_Style;
		private ObjectType m_ParentType;
		private bool m_UsedParentParameters;
		private bool m_CanInsertInMidTrack;
		private string m_Title;
		private string m_ObjectName;
		private string m_Icon;
		private string m_Comment;
		private List<TypeParameter> m_parameters_list;
		/// <summary>
		/// Cache of m_parameters_list keyed by name hash, rebuilt lazily by Parameters.
		/// </summary>
		private Dictionary<int, TypeParameter> m_parameters;
		private List<Guid> m_compatible_types;
		private List<Guid> m_compatible_tracks;
		private List<ObjectType> m_children;
	}
}
