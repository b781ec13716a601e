// Stand-in for the CAD program's library-manager add-in (TFLibraryManager.dll), which ships with
// that program and is not to be had here. LibraryConfigurationManager loads it from the program's
// folder and invokes these static methods. They work on a configuration file of lines
// "configuration;standard;fragment", with an optional fourth field "default" marking a default
// fragment. The real editor and fragment picker are dialogs; here EditConfiguration writes the
// given lines and SelectFragment takes the first default fragment.
using System;
using System.Collections.Generic;
using System.IO;

namespace TFLibraryManager
{
	public class SelroLiaLibraryConfiguration
	{
		public static void EditConfiguration(string filename, List<string> config)
		{
			File.WriteAllLines(filename, config);
		}

		public static KeyValuePair<KeyValuePair<string, string>, SortedSet<string>> GetStandarts(string filename, string configuration)
		{
			string first = null;
			SortedSet<string> standarts = new SortedSet<string>();
			foreach (string[] fields in ReadLines(filename))
			{
				if (fields[0] != configuration)
					continue;
				if (first == null)
					first = fields[1];
				standarts.Add(fields[1]);
			}
			KeyValuePair<string, string> key = new KeyValuePair<string, string>(configuration, first);
			return new KeyValuePair<KeyValuePair<string, string>, SortedSet<string>>(key, standarts);
		}

		public static List<string> GetAllFragments(string filename, string configuration, string standart)
		{
			return Fragments(filename, configuration, standart, false);
		}

		public static List<string> GetDefaultFragments(string filename, string configuration, string standart)
		{
			return Fragments(filename, configuration, standart, true);
		}

		public static KeyValuePair<string, string> SelectFragment(string filename, string configuration, string standart)
		{
			List<string> fragments = Fragments(filename, configuration, standart, true);
			if (fragments.Count == 0)
				fragments = Fragments(filename, configuration, standart, false);
			return new KeyValuePair<string, string>(standart, fragments.Count > 0 ? fragments[0] : null);
		}

		static List<string> Fragments(string filename, string configuration, string standart, bool onlyDefault)
		{
			List<string> fragments = new List<string>();
			foreach (string[] fields in ReadLines(filename))
			{
				bool isDefault = fields.Length > 3 && fields[3] == "default";
				if (fields[0] == configuration && fields[1] == standart && (isDefault || !onlyDefault))
					fragments.Add(fields[2]);
			}
			return fragments;
		}

		static IEnumerable<string[]> ReadLines(string filename)
		{
			foreach (string line in File.ReadAllLines(filename))
			{
				string[] fields = line.Split(';');
				if (fields.Length >= 3)
					yield return fields;
			}
		}
	}
}
