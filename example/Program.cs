/*
 * Builds two object types and a track type and saves them to the folder named by the first
 * argument, then reloads them and prints the same two compatibility answers before and after. It
 * then does the same save-and-load round trip for a function template and a small menu. Last, it
 * writes a library configuration file and queries it through the add-in found in the program's own
 * folder. Every file goes into that folder, so the folder must be writable.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SelroLia;
using SelroLia.FunctionTemplates;
using SelroLia.Model.Model3D;

namespace Example
{
	/// <summary>
	/// Does a host program's part: builds types, templates, a menu and a library configuration,
	/// saves each in the folder given as the one argument and reads it back.
	/// </summary>
	class Program
	{
		static void Main(string[] args)
		{
			// The program needs one argument; run with none, args[0] throws
			// IndexOutOfRangeException.
			string folder = args[0];
			Directory.CreateDirectory(folder);

			#region object and track types

			ObjectType pipe = ObjectTypeManager.NewObjectType();
			ObjectType valve = ObjectTypeManager.NewObjectType();
			ObjectType track = ObjectTypeManager.NewTrackType();
			TypeParameter diameter = new TypeParameter("Diameter", "100");
			diameter.Quantity = "Length";
			// The rule of the accepting side decides: both diameters are Length values, so 100 >=
			// 80 holds and the pipe accepts the valve, while a valve diameter above 100 would make
			// it refuse.
			diameter.Compatible = ParameterInTestCompatibleTypes.AMoreEqualB;
			pipe.ParametersAsList.Add(diameter);
			TypeParameter valveDiameter = new TypeParameter("Diameter", "80");
			valveDiameter.Quantity = "Length";
			valve.ParametersAsList.Add(valveDiameter);
			// Compatibility is kept as lists of type Guids, so the links still hold after reload
			// as long as the Guids load back unchanged.
			pipe.AddCompatibleType(valve.Type);
			pipe.AddCompatibleTrack(track.Type);

			ObjectTypeManager types = new ObjectTypeManager();
			types.ObjectTypes = new List<ObjectType> { pipe, valve };
			types.TrackTypes = new List<ObjectType> { track };
			types.QManager = new QuantityManager();
			PrintTypes("built", types, pipe, valve, track);
			string typesFile = Path.Combine(folder, "types.xml");
			types.SaveToFile(typesFile);
			ObjectTypeManager loadedTypes = ObjectTypeManager.LoadFromFile(typesFile);
			// The quantity manager is set again on the reloaded manager before any compatibility
			// test, as the tests also do after LoadFromFile.
			loadedTypes.QManager = new QuantityManager();
			PrintTypes("loaded", loadedTypes, pipe, valve, track);
			#endregion

			#region function templates

			FunctionTemplatesManager templates = new FunctionTemplatesManager();
			FunctionTemplate helix = FunctionTemplatesManager.NewFunctionTemplate();
			helix.Name = "Helix";
			helix.X = "cos(t)";
			helix.Y = "sin(t)";
			helix.Z = "t";
			// Here 6.28 is about 2π, so cos(t) and sin(t) complete one turn before t reaches End.
			helix.End = 6.28;
			templates.FunctionTemplates.Add(helix);
			string templatesFile = Path.Combine(folder, "templates.xml");
			templates.SaveToFile(templatesFile);
			// CoordinateSystem was never set, so the printed value is the default, which the tests
			// show as "Cartesian".
			FunctionTemplate loadedHelix = FunctionTemplatesManager.LoadFromFile(templatesFile).FindTemplate(helix.ID);
			Console.WriteLine("template: {0}, {1}", loadedHelix.Name, loadedHelix.CoordinateSystem);
			#endregion

			#region menu

			TFMenuItem menu = new TFMenuItem();
			menu.Caption = "Types";
			TFMenuItem newPipe = new TFMenuItem();
			newPipe.Caption = "New pipe";
			// The entry points at the pipe type only through its Guid.
			newPipe.BaseType = pipe.Type;
			menu.Popup.Add(newPipe);
			string menuFile = Path.Combine(folder, "menu.xml");
			TFMenuItem.SaveToFile(menuFile, menu);
			TFMenuItem loadedMenu = TFMenuItem.LoadFromFile(menuFile);
			Console.WriteLine("menu: {0} > {1}", loadedMenu.Caption, loadedMenu.Popup[0].Caption);
			#endregion

			#region library configuration

			// The library manager looks for the add-in in this folder, which is passed without a
			// trailing separator.
			string exePath = AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar);
			string configFile = Path.Combine(folder, "library.cfg");
			LibraryConfigurationManager library = new LibraryConfigurationManager();
			library.EditConfiguration(configFile, new List<string> { "Steel;GOST;Flange;default", "Steel;GOST;Elbow", "Steel;DIN;Tee" }, exePath);
			// The first Steel line gives "GOST" as the first standard, and the sorted set holds
			// "DIN, GOST".
			KeyValuePair<KeyValuePair<string, string>, SortedSet<string>> standarts = library.GetStandarts(configFile, "Steel", exePath);
			Console.WriteLine("standards of {0}: {1} (first {2})", standarts.Key.Key, string.Join(", ", standarts.Value), standarts.Key.Value);
			// Fragments come back in file order, so this prints "Flange, Elbow"; the "default"
			// mark does not filter them.
			Console.WriteLine("fragments of GOST: {0}", string.Join(", ", library.GetAllFragments(configFile, "Steel", "GOST", exePath)));
			#endregion
		}

		/// <summary>
		/// The caller's objects supply only Guids and titles, so the answers printed for a reloaded
		/// manager come from the types it loaded.
		/// </summary>
		static void PrintTypes(string state, ObjectTypeManager types, ObjectType pipe, ObjectType valve, ObjectType track)
		{
			Console.WriteLine("{0}: {1} accepts {2}: {3}; {1} accepts {4}: {5}", state, pipe.Title, valve.Title,
				types.TestObjectCompatible(pipe.Type, valve.Type), track.Title, types.TestObjectTrackCompatible(pipe.Type, track.Type));
		}
	}
}
