using SelroLia.Model.Model3D;
using Xunit;

namespace SelroLia.Tests
{
	public class TypeParameterTests
	{
		static TypeParameter Parameter(string value, string quantity, ParameterInTestCompatibleTypes rule)
		{
			TypeParameter parameter = new TypeParameter("D", value);
			parameter.Quantity = quantity;
			parameter.Compatible = rule;
			return parameter;
		}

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
			TypeParameter other = Parameter(b, "Length", ParameterInTestCompatibleTypes.NotUsed);
			Assert.Equal(expected, Parameter(a, "Length", rule).TestCompatible(new QuantityManager(), other));
		}

		[Fact]
		public void TextsCompareEqualOrNotEqual()
		{
			TypeParameter red = Parameter("red", "", ParameterInTestCompatibleTypes.NotUsed);
			Assert.True(Parameter("red", "", ParameterInTestCompatibleTypes.AEqualB).TestCompatible(null, red));
			Assert.False(Parameter("blue", "", ParameterInTestCompatibleTypes.AEqualB).TestCompatible(null, red));
			Assert.True(Parameter("blue", "", ParameterInTestCompatibleTypes.AMoreB).TestCompatible(null, red));
			Assert.False(Parameter("red", "", ParameterInTestCompatibleTypes.ALessB).TestCompatible(null, red));
		}

		[Fact]
		public void DifferentQuantitiesAreNeverCompatible()
		{
			TypeParameter length = Parameter("5", "Length", ParameterInTestCompatibleTypes.AEqualB);
			Assert.False(length.TestCompatible(null, Parameter("5", "Mass", ParameterInTestCompatibleTypes.AEqualB)));
			Assert.False(length.TestCompatible(null, Parameter("5", "", ParameterInTestCompatibleTypes.AEqualB)));
		}
	}
}
