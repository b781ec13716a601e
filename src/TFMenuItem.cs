/*
 * Describes a menu as a tree of items, with nested entries under Popup, and saves or loads a whole
 * tree as an XML file. Both file methods build a serializer for TFMenuItem. On failure they close
 * the writer or reader and rethrow, so errors reach the caller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace SelroLia
{
	[XmlRoot("MenuItem")]
	public class TFMenuItem
	{
		/// <summary>
		/// A new item is a separator with license flag 0, Id -1 (its declared default) and no
		/// popup entries.
		/// </summary>
		public TFMenuItem()
		{
			m_LicenseFlag = 0;
			m_Id = -1;
			m_type = TFCommandType.eSeparator;
			m_popup = new List<TFMenuItem>();
		}

		/// <summary>
		/// Returns false only for a null menu; any other failure throws. An existing file is made
		/// writable and deleted first, then written fresh as indented UTF-8 with character checking
		/// off.
		/// </summary>
		public static bool SaveToFile(string filePath, TFMenuItem menu)
		{
			if (menu == null)
				return false;

			XmlSerializer xmls = null;
			try
			{
				System.Type[] objects = new System.Type[] { typeof(TFMenuItem) };
				xmls = XmlSerializer.FromTypes(objects)[0];
			}
			catch (Exception)
			{
				throw;
			}

			XmlWriter writer = null;
			try
			{
				XmlWriterSettings settings = new XmlWriterSettings();
				settings.Indent = true;
				settings.Encoding = System.Text.Encoding.UTF8;
				settings.CheckCharacters = false;
				FileInfo fileInfo = new FileInfo(filePath);
				if (fileInfo.Exists)
				{
					fileInfo.IsReadOnly = false;
					fileInfo.Delete();
				}
				writer = XmlWriter.Create(filePath, settings);
				xmls.Serialize(writer, menu);
				writer.Close();
			}
			catch (Exception)
			{
				if (writer != null)
					writer.Close();

				throw;
			}

			return true;
		}

		/// <summary>
		/// A missing or malformed file makes XmlReader.Create or Deserialize throw, and the
		/// exception reaches the caller after the reader is closed.
		/// </summary>
		public static TFMenuItem LoadFromFile(string filePath)
		{
			XmlSerializer xmls = null;
			try
			{
				System.Type[] objects = new System.Type[] { typeof(TFMenuItem) };
				xmls = XmlSerializer.FromTypes(objects)[0];
			}
			catch (Exception)
			{
				throw;
			}

			TFMenuItem item = null;
			XmlReader reader = null;
			try
			{
				reader = XmlReader.Create(filePath);
				item = (TFMenuItem)xmls.Deserialize(reader);
				reader.Close();
			}
			catch (Exception)
			{
				if (reader != null)
					reader.Close();

				throw;
			}
			return item;
		}

		[XmlAttribute("LicenseFlag")]
		[System.ComponentModel.DefaultValue(0)]
		public int LicenseFlag
		{
			get { return m_LicenseFlag; }
			set { m_LicenseFlag = value; }
		}

		[XmlAttribute("Type")]
		public TFCommandType CmdType
		{
			get { return m_type; }
			set { m_type = value; }
		}

		[XmlAttribute]
		[System.ComponentModel.DefaultValue("")]
		public string Caption
		{
			get { return m_Caption != null ? m_Caption : ""; }
			set { m_Caption = value; }
		}


		/// <summary>
		/// The declared default matches the constructor's -1, so the serializer leaves Id out of
		/// the XML when it is still -1.
		/// </summary>
		[XmlAttribute]
		[System.ComponentModel.DefaultValue(-1)]
		public int Id
		{
			get { return m_Id; }
			set { m_Id = value; }
		}


		[System.ComponentModel.DefaultValue("")]
		public string Icon
		{
			get { return m_Icon != null ? m_Icon : ""; }
			set { m_Icon = value; }
		}


		[System.ComponentModel.DefaultValue("00000000-0000-0000-0000-000000000000")]
		public Guid BaseType
		{
			get { return m_BaseType; }
			set { m_BaseType = value; }
		}


		/// <summary>
		/// Nested items are written as MenuItem elements inside Popup, so a tree of any depth is
		/// written and read back.
		/// </summary>
		[XmlArray("Popup"), XmlArrayItem("MenuItem")]
		public List<TFMenuItem> Popup
		{
			get { return m_popup; }
			set { m_popup = value; }
		}


		private System.Int32 m_Id;
		private System.Int32 m_LicenseFlag;
		private System.String m_Caption = null;
		private System.String m_Icon = null;
		private Guid m_BaseType;
		private TFCommandType m_type;
		private List<TFMenuItem> m_popup;
	}
}
