/*
 * Pairs a TypeParameter with a double fixed at construction, which BaseParameter.Comparator
 * compares using the parameter's Compatible mode.
 */
namespace SelroLia.Model.Model3D
{
	internal class RealParameter : BaseParameter
	{
		#region data

		private double m_value;
		#endregion

		#region internal

		public double Value
		{
			get
			{
				return this.m_value;
			}
		}
		#endregion

		#region constructors

		internal RealParameter(TypeParameter Parameter, double value)
			: base(Parameter)
		{
			this.m_value = value;
		}
		#endregion
	}
}
