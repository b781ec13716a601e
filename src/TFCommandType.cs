namespace SelroLia
{
	/// <summary>
	/// The kind of a menu entry, written as the Type attribute of a MenuItem.
	/// </summary>
	public enum TFCommandType
	{
		eSeparator
	}
}
