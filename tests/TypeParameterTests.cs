/*
 * Checks how one TypeParameter tests another: measured values compare as numbers under the first
 * parameter's rule, texts compare only as equal or not equal, and different quantities never
 * match.
 */
using SelroLia.Model.Model3D;
using Xunit;

namespace SelroLia.Tests
{
	public class TypeParameterTests
	{
		/// <summary>
		/// This helper is also used by ObjectTypeManagerTests to build parameters.
		/// </summary>
		internal static TypeParameter Parameter(string name, string value, string quantity, ParameterInTestCompatibleTypes rule)
		{
			TypeParameter parameter = new TypeParameter(name, value);
			parameter.Quantity = quantity;
			parameter.Compatible = rule;
			return parameter;
		}

		/// <summary>
		/// "2.5" and "2.50" compare as numbers, so they are equal, while "five" does not parse as a
		/// number and so is never compatible.
		/// </summary>
		[Theory]
		[InlineData(ParameterInTestCompatibleTypes.AEqualB, "2.5", "2.50", true)]
		[InlineData(ParameterInTestCompatibleTypes.AMoreB, "5", "5", false)]
		[InlineData(ParameterInTestCompatibleTypes.AMoreEqualB, "5", "5", true)]
		[InlineData(ParameterInTestCompatibleTypes.ALessB, "3", "5", true)]
		[InlineData(ParameterInTestCompatibleTypes.ALessEqualB, "6", "5", false)]
		[InlineData(ParameterInTestCompatibleTypes.NotUsed, "5", "5", false)]
		[InlineData(ParameterInTestCompatibleTypes.AEqualB, "five", "five", false)]
		public void MeasuredValuesFollowTheRuleOfA(ParameterInTestCompatibleTypes rule, string a, string b, bool expected)
		{
			// The second parameter's rule is NotUsed, which shows that only the first parameter's
			// rule counts.
			TypeParameter other = Parameter("D", b, "Length", ParameterInTestCompatibleTypes.NotUsed);
			Assert.Equal(expected, Parameter("D", a, "Length", rule).TestCompatible(new QuantityManager(), other));
		}

		[Fact]
		public void TextsCompareEqualOrNotEqual()
		{
			TypeParameter red = Parameter("D", "red", "", ParameterInTestCompatibleTypes.NotUsed);
			Assert.True(Parameter("D", "red", "", ParameterInTestCompatibleTypes.AEqualB).TestCompatible(null, red));
			Assert.False(Parameter("D", "blue", "", ParameterInTestCompatibleTypes.AEqualB).TestCompatible(null, red));
			// For texts, "blue" and "red" satisfy AMoreB only because they differ, and ALessB
			// fails for "red" against "red" because they are equal.
			Assert.True(Parameter("D", "blue", "", ParameterInTestCompatibleTypes.AMoreB).TestCompatible(null, red));
			Assert.False(Parameter("D", "red", "", ParameterInTestCompatibleTypes.ALessB).TestCompatible(null, red));
		}

		[Fact]
		public void DifferentQuantitiesAreNeverCompatible()
		{
			TypeParameter length = Parameter("D", "5", "Length", ParameterInTestCompatibleTypes.AEqualB);
			Assert.False(length.TestCompatible(null, Parameter("D", "5", "Mass", ParameterInTestCompatibleTypes.AEqualB)));
			// A Length value does not match a Mass value or a plain text, even with a null
			// quantity manager.
			Assert.False(length.TestCompatible(null, Parameter("D", "5", "", ParameterInTestCompatibleTypes.AEqualB)));
		}
	}
}
