/*
 * Round-trips a menu tree and a set of function templates through files and checks what survives.
 * It checks how templates compare as copies, how the template manager detects changes against a
 * rollback point, and that the observable wrappers raise PropertyChanged with the names of their
 * properties. Each test deletes its temporary file in a finally block, so a failed assert leaves
 * nothing behind.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using SelroLia.FunctionTemplates;
using SelroLia.Model.Model3D;
using Xunit;

namespace SelroLia.Tests
{
	public class MenuAndTemplatesTests
	{
		[Fact]
		public void MenuTreeRoundTrips()
		{
			TFMenuItem root = new TFMenuItem();
			root.Caption = "File";
			TFMenuItem open = new TFMenuItem();
			open.Caption = "Open";
			open.Id = 5;
			open.LicenseFlag = 2;
			TFMenuItem recent = new TFMenuItem();
			recent.Caption = "Recent";
			open.Popup.Add(recent);
			root.Popup.Add(open);
			string file = Path.GetTempFileName();
			try
			{
				Assert.True(TFMenuItem.SaveToFile(file, root));
				TFMenuItem loaded = TFMenuItem.LoadFromFile(file);
				Assert.Equal("File", loaded.Caption);
				// An item whose Id was never set reads back as -1, at both the root and the nested
				// levels.
				Assert.Equal(-1, loaded.Id);
				Assert.Equal(new[] { "Open", "5", "2" }, new[] { loaded.Popup[0].Caption, loaded.Popup[0].Id.ToString(), loaded.Popup[0].LicenseFlag.ToString() });
				Assert.Equal("Recent", loaded.Popup[0].Popup[0].Caption);
				Assert.Equal(-1, loaded.Popup[0].Popup[0].Id);
				// A null root is refused with false, not with an exception.
				Assert.False(TFMenuItem.SaveToFile(file, null));
			}
			finally
			{
				File.Delete(file);
			}
		}

		[Fact]
		public void TemplatesRoundTripAndCopiesCompare()
		{
			FunctionTemplatesManager manager = new FunctionTemplatesManager();
			FunctionTemplate helix = FunctionTemplatesManager.NewFunctionTemplate();
			helix.Name = "Helix";
			helix.CoordinateSystem = "Cylindrical";
			helix.X = "cos(t)";
			helix.End = 6.28;
			helix.Closed = true;
			FunctionTemplate line = FunctionTemplatesManager.NewFunctionTemplate();
			line.Name = "Line";
			manager.FunctionTemplates.Add(helix);
			manager.FunctionTemplates.Add(line);
			string file = Path.GetTempFileName();
			try
			{
				Assert.True(manager.SaveToFile(file));
				FunctionTemplatesManager loaded = FunctionTemplatesManager.LoadFromFile(file);
				FunctionTemplate loadedHelix = loaded.FindTemplate(helix.ID);
				// The loaded template matches the original under op_Equality, so every field it
				// compares survived the save.
				Assert.True(loadedHelix.op_Equality(helix));
				Assert.Equal("Cartesian", loaded.FindTemplate(line.ID).CoordinateSystem);
				Assert.Null(loaded.FindTemplate(Guid.NewGuid()));
			}
			finally
			{
				File.Delete(file);
			}
			// Copy gives a template that op_Equality does not match with the source, while
			// GetExactCopy gives one that it does.
			Assert.False(helix.Copy().op_Equality(helix));
			Assert.True(helix.GetExactCopy().op_Equality(helix));
		}

		[Fact]
		public void ChangesSinceRollBackPointAreReported()
		{
			FunctionTemplatesManager manager = new FunctionTemplatesManager();
			FunctionTemplate helix = FunctionTemplatesManager.NewFunctionTemplate();
			manager.FunctionTemplates.Add(helix);
			// UpdateMapTemplates is called after each change to the list, before the rollback
			// point is taken or checked.
			manager.UpdateMapTemplates();
			manager.CreateRollBackPoint();
			Assert.False(manager.IsAnyChangedSinceRollBackPoint());
			Assert.True(manager.IsEqual(manager.GetExactCopy()));
			helix.Name = "Helix";
			// Editing one template's Name is enough to count as a change, without touching the
			// list.
			Assert.True(manager.IsAnyChangedSinceRollBackPoint());
			manager.CreateRollBackPoint();
			manager.FunctionTemplates.Add(FunctionTemplatesManager.NewFunctionTemplate());
			manager.UpdateMapTemplates();
			// A new rollback point clears the earlier change, so this true comes from the added
			// template alone.
			Assert.True(manager.IsAnyChangedSinceRollBackPoint());
		}

		[Fact]
		public void SettersRaisePropertyChangedWithTheirNames()
		{
			List<string> names = new List<string>();
			PropertyChangedEventHandler handler = (sender, e) => names.Add(e.PropertyName);
			FunctionTemplate template = new FunctionTemplate();
			template.PropertyChanged += handler;
			template.CoordinateSystem = "Polar";
			template.Start = 1;
			WrapperS<int> wrapper = new WrapperS<int>(1);
			wrapper.PropertyChanged += handler;
			wrapper.Val = 2;
			KeyValuePairS<string, int> pair = new KeyValuePairS<string, int>("a", 1);
			pair.PropertyChanged += handler;
			pair.Key = "b";
			pair.Value = 2;
			// The names arrive in the order the setters ran, one for each assignment.
			Assert.Equal(new[] { "CoordinateSystem", "Start", "Val", "Key", "Value" }, names);
			// The handler's closure is not serializable, so the subscribers must stay out.
			BinaryFormatter formatter = new BinaryFormatter();
			MemoryStream stream = new MemoryStream();
			formatter.Serialize(stream, pair);
			formatter.Serialize(stream, wrapper);
			// The stream is rewound and read back in write order, the pair first and then the
			// wrapper.
			stream.Position = 0;
			Assert.Equal("b", ((KeyValuePairS<string, int>)formatter.Deserialize(stream)).Key);
			Assert.Equal(2, ((WrapperS<int>)formatter.Deserialize(stream)).Val);
		}
	}
}
