/*
 * Exposes the wrapped TypeParameter's Value string, never null, for BaseParameter.Comparator to
 * test for equality or difference.
 */
namespace SelroLia.Model.Model3D
{
	internal class TextParameter : BaseParameter
	{
		#region internal

		public string Value
		{
			get
			{
				string res = this.Parameter.Value;
				return res;
			}
		}
		#endregion

		#region constructors

		internal TextParameter(TypeParameter Parameter) : base(Parameter) { }
		#endregion
	}
}
