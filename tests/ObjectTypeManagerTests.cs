/*
 * Builds a small tree of object and track types and checks lookup, compatibility, file round
 * trips, numbering of new types and deep copies. The compatibility answers depend on declared
 * lists, on parents and children, and on each parameter's rule.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SelroLia.Model.Model3D;
using Xunit;

namespace SelroLia.Tests
{
	// The only tests that call NewObjectType and NewTrackType, whose counters are shared.
	public class ObjectTypeManagerTests
	{
		/// <summary>
		/// xUnit builds a new instance for every test, so changes made to these types inside one
		/// test never reach another.
		/// </summary>
		ObjectTypeManager m_manager = new ObjectTypeManager();
		ObjectType m_pipe, m_pipeChild, m_pipeOwnChild, m_valve, m_valveChild, m_other, m_track, m_trackChild;

		public ObjectTypeManagerTests()
		{
			m_pipe = ObjectTypeManager.NewObjectType();
			// Only D takes part in the check: 10 with AMoreEqualB accepts a valve D of 8 but not
			// 11, while the NotUsed Color lets "red" and "blue" differ.
			m_pipe.ParametersAsList.Add(TypeParameterTests.Parameter("D", "10", "Length", ParameterInTestCompatibleTypes.AMoreEqualB));
			m_pipe.ParametersAsList.Add(TypeParameterTests.Parameter("Color", "red", "", ParameterInTestCompatibleTypes.NotUsed));
			m_pipeChild = ObjectTypeManager.NewObjectType();
			// The first child compares using its parent's parameters, and the second child uses
			// its own, which are empty.
			m_pipeChild.UsedParentParameters = true;
			m_pipeOwnChild = ObjectTypeManager.NewObjectType();
			m_pipe.AddChildren(m_pipeChild);
			m_pipe.AddChildren(m_pipeOwnChild);
			m_valve = ObjectTypeManager.NewObjectType();
			m_valve.ParametersAsList.Add(TypeParameterTests.Parameter("D", "8", "Length", ParameterInTestCompatibleTypes.NotUsed));
			m_valve.ParametersAsList.Add(TypeParameterTests.Parameter("Color", "blue", "", ParameterInTestCompatibleTypes.NotUsed));
			m_valveChild = ObjectTypeManager.NewObjectType();
			m_valve.AddChildren(m_valveChild);
			m_other = ObjectTypeManager.NewObjectType();
			// Compatibility is declared only on the pipe, so the check runs one way and the valve
			// does not accept the pipe.
			m_pipe.AddCompatibleType(m_valve.Type);

			m_track = ObjectTypeManager.NewTrackType();
			m_trackChild = ObjectTypeManager.NewTrackType();
			m_track.AddChildren(m_trackChild);
			m_pipe.AddCompatibleTrack(m_track.Type);

			m_manager.QManager = new QuantityManager();
			m_manager.ObjectTypes = new List<ObjectType> { m_pipe, m_valve, m_other };
			m_manager.TrackTypes = new List<ObjectType> { m_track };
		}

		void AssertAnswers(ObjectTypeManager manager)
		{
			Assert.True(manager.TestObjectCompatible(m_pipe.Type, m_valve.Type));
			// The valve's child is accepted through its parent, so the lists do not have to name
			// children.
			Assert.True(manager.TestObjectCompatible(m_pipe.Type, m_valveChild.Type));
			Assert.False(manager.TestObjectCompatible(m_pipe.Type, m_other.Type));
			Assert.False(manager.TestObjectCompatible(m_valve.Type, m_pipe.Type));
			Assert.True(manager.TestObjectTrackCompatible(m_pipe.Type, m_trackChild.Type));
			// The pipe's child inherits its parent's compatible tracks, and the track's child is
			// accepted through the track.
			Assert.True(manager.TestObjectTrackCompatible(m_pipeChild.Type, m_track.Type));
			Assert.False(manager.TestObjectTrackCompatible(m_valve.Type, m_track.Type));
			Assert.True(manager.TestTrackCompatible(m_trackChild.Type, m_trackChild.Type));
			// A track type accepts itself but not its own child.
			Assert.False(manager.TestTrackCompatible(m_track.Type, m_trackChild.Type));
		}

		[Fact]
		public void FindReachesNestedChildren()
		{
			Assert.Same(m_pipeChild, m_manager.FindObject(m_pipeChild.Type));
			Assert.Same(m_trackChild, m_manager.FindTrack(m_trackChild.Type));
			// Object lookup does not search the track types.
			Assert.Null(m_manager.FindObject(m_trackChild.Type));
			Assert.Null(m_manager.FindObject(Guid.Empty));
		}

		[Fact]
		public void CompatibilityFollowsListsParentsAndParameterRules()
		{
			AssertAnswers(m_manager);
			Assert.False(m_manager.TestObjectCompatible(m_pipe.Type, Guid.NewGuid()));

			m_valve.GetParameter("D").Value = "11";
			Assert.False(m_manager.TestObjectCompatible(m_pipe.Type, m_valve.Type));
			// Once the valve's D is 11, 10 >= 11 fails for the pipe and for the child that uses
			// its parameters, while the child with its own empty list still passes.
			Assert.False(m_manager.TestObjectCompatible(m_pipeChild.Type, m_valve.Type));
			Assert.True(m_manager.TestObjectCompatible(m_pipeOwnChild.Type, m_valve.Type));
		}

		[Fact]
		public void NewTypesAreNumberedAndTracksGetDefaultParameters()
		{
			// The counters are shared and go on rising, so the test reads the current number and
			// checks only the step from it.
			int first = int.Parse(ObjectTypeManager.NewObjectType().Title.Substring("Object_".Length));
			Assert.Equal("Object_" + (first + 1), ObjectTypeManager.NewObjectType().Title);
			ObjectType track = ObjectTypeManager.NewTrackType();
			int number = int.Parse(track.Title.Substring("Track_".Length));
			Assert.Equal("Track_" + (number + 1), ObjectTypeManager.NewTrackType().Title);
			// The default object name of a track uses the same number as its title.
			Assert.Equal("TrackName_" + number, track.ObjectName);
			Assert.Equal(new[] { "MinSegmentLength", "MinCurvatureRadius", "SegmentTypes", "FractureAngles" },
				track.ParametersAsList.ConvertAll(p => p.Name));
		}

		[Fact]
		public void SavedTypesLoadWithTheSameAnswers()
		{
			string file = Path.GetTempFileName();
			try
			{
				Assert.True(m_manager.SaveToFile(file));
				ObjectTypeManager loaded = ObjectTypeManager.LoadFromFile(file);
				// The quantity manager is set again after loading, before AssertAnswers runs its
				// compatibility checks.
				loaded.QManager = new QuantityManager();
				AssertAnswers(loaded);
				ObjectType child = loaded.FindObject(m_pipeChild.Type);
				// After loading, the child's ParentType is the same instance that lookup returns
				// for the pipe.
				Assert.Same(loaded.FindObject(m_pipe.Type), child.ParentType);
				Assert.True(child.UsedParentParameters);
				Assert.Equal(m_pipe.Title, child.ParentType.Title);
				TypeParameter d = child.ParentType.GetParameter("D");
				Assert.Equal(new[] { "10", "Length" }, new[] { d.Value, d.Quantity });
				Assert.Equal(ParameterInTestCompatibleTypes.AMoreEqualB, d.Compatible);
				Assert.Equal(new[] { m_valve.Type }, child.ParentType.CompatibleTypes);
				// The tracks loaded from the file keep their four default parameters.
				Assert.Equal(4, loaded.FindTrack(m_trackChild.Type).ParametersAsList.Count);
			}
			finally
			{
				File.Delete(file);
			}
		}

		[Fact]
		public void CopyWithChildrenHasNewIdsAndParents()
		{
			m_pipe.GetParameter("D").AutoIncrement = true;
			ObjectType copy = m_pipe.Copy(true);
			Assert.NotEqual(m_pipe.Type, copy.Type);
			// The copied root gets a new Guid and has no parent, even though it comes from a type
			// that has none.
			Assert.Null(copy.ParentType);
			Assert.Equal(2, copy.Children.Count);
			// The copied children get new Guids and point to the new root, but keep their titles.
			Assert.Same(copy, copy.Children[0].ParentType);
			Assert.NotEqual(m_pipeChild.Type, copy.Children[0].Type);
			Assert.Equal(m_pipeChild.Title, copy.Children[0].Title);
			// Parameter flags such as AutoIncrement and the compatibility rule are copied along.
			Assert.True(copy.GetParameter("D").AutoIncrement);
			Assert.Equal(ParameterInTestCompatibleTypes.AMoreEqualB, copy.GetParameter("D").Compatible);
		}
	}
}
