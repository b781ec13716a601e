/*
 * Checks that LibraryConfigurationManager hands its calls to the add-in in the given program
 * folder and returns what the add-in reads from the configuration file. It also checks that a
 * folder without the add-in gives null or empty answers and does not throw.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SelroLia.Model.Model3D;
using Xunit;

namespace SelroLia.Tests
{
	public class LibraryConfigurationTests
	{
		[Fact]
		public void CallsAnswerFromTheWrittenConfiguration()
		{
			// TFLibraryManager.dll is copied beside the test assembly.
			string exePath = AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar);
			string file = Path.GetTempFileName();
			LibraryConfigurationManager manager = new LibraryConfigurationManager();
			try
			{
				// The Copper line is there to prove that other configurations stay out of the
				// Steel answers.
				manager.EditConfiguration(file, new List<string> {
					"Steel;GOST;Flange", "Steel;GOST;Elbow;default", "Steel;DIN;Tee", "Copper;ASME;Cap" }, exePath);
				KeyValuePair<KeyValuePair<string, string>, SortedSet<string>> standarts = manager.GetStandarts(file, "Steel", exePath);
				Assert.Equal(new KeyValuePair<string, string>("Steel", "GOST"), standarts.Key);
				// The standards come back sorted, even though GOST comes first in the file.
				Assert.Equal(new[] { "DIN", "GOST" }, standarts.Value);
				Assert.Equal(new[] { "Flange", "Elbow" }, manager.GetAllFragments(file, "Steel", "GOST", exePath));
				Assert.Equal(new[] { "Elbow" }, manager.GetDefaultFragments(file, "Steel", "GOST", exePath));
				Assert.Equal(new KeyValuePair<string, string>("GOST", "Elbow"), manager.SelectFragment(file, "Steel", "GOST", exePath));
				// DIN has no default fragment, so SelectFragment falls back to all of its
				// fragments and takes the first one, "Tee".
				Assert.Equal(new KeyValuePair<string, string>("DIN", "Tee"), manager.SelectFragment(file, "Steel", "DIN", exePath));
			}
			finally
			{
				File.Delete(file);
			}
		}

		[Fact]
		public void NoAddInGivesNoAnswers()
		{
			// The new, empty folder holds no add-in, so none of the calls below can reach the
			// configuration file.
			string exePath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
			Directory.CreateDirectory(exePath);
			try
			{
				LibraryConfigurationManager manager = new LibraryConfigurationManager();
				Assert.Null(manager.GetAllFragments("config.txt", "Steel", "GOST", exePath));
				Assert.Null(manager.GetDefaultFragments("config.txt", "Steel", "GOST", exePath));
				Assert.Null(manager.GetStandarts("config.txt", "Steel", exePath).Value);
				// Without the add-in, both the key and the value of the pair are null.
				Assert.Equal(new KeyValuePair<string, string>(null, null), manager.SelectFragment("config.txt", "Steel", "GOST", exePath));
			}
			finally
			{
				Directory.Delete(exePath);
			}
		}
	}
}
