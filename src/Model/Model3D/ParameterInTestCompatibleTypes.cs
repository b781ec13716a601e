namespace SelroLia.Model.Model3D
{
	/// <summary>
	/// The rule by which a parameter a is compared with b in the compatibility test. NotUsed
	/// leaves the parameter out of the test.
	/// </summary>
	public enum ParameterInTestCompatibleTypes
	{
		NotUsed,
		AEqualB,
		AMoreB,
		AMoreEqualB,
		ALessB,
		ALessEqualB
	}
}
