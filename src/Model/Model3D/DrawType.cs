namespace SelroLia.Model.Model3D
{
	/// <summary>
	/// How an object type is drawn.
	/// </summary>
	public enum DrawType
	{
		Default
	}
}
