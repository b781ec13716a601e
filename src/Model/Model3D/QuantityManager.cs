using System.Globalization;

namespace SelroLia.Model.Model3D
{
	/// <summary>
	/// Builds the comparable form of a parameter. A parameter without a Quantity is text; one with
	/// a Quantity is a measured value, and a Value that is not a number gives null.
	/// </summary>
	public class QuantityManager
	{
		#region methods

		internal BaseParameter CreateParameter(TypeParameter parameter)
		{
			return DefaultCreateParameter(parameter);
		}

		internal static BaseParameter DefaultCreateParameter(TypeParameter parameter)
		{
			if (parameter.Quantity.Length == 0)
				return new TextParameter(parameter);
			double value;
			if (double.TryParse(parameter.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
				return new RealParameter(parameter, value);
			return null;
		}
		#endregion
	}
}
