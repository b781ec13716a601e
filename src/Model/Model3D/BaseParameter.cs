/*
 * Wraps a TypeParameter so that two parameters can be compared by value. The first parameter's
 * Compatible setting chooses the comparison, and RealParameter and TextParameter supply the
 * numeric and text values.
 */
using System;

namespace SelroLia.Model.Model3D
{
	internal class BaseParameter
	{
		#region data-class

		private TypeParameter m_parameter;
		#endregion

		#region constructors

		internal BaseParameter(TypeParameter parameter)
		{
			this.m_parameter = parameter;
		}
		#endregion

		#region general-methods

		public bool IsCorrect
		{
			get
			{
				return this.m_parameter != null;
			}
		}

		/// <summary>
		/// Only a's Compatible mode is read. Two RealParameters compare numerically: for example,
		/// a=3 and b=5 with ALessB gives true. Two TextParameters test equality for AEqualB and
		/// inequality for AMoreB or ALessB. Any other mode, or a mixed or unknown pair, gives
		/// false.
		/// </summary>
		public static bool Comparator(BaseParameter a, BaseParameter b)
		{
			bool result = false;
			RealParameter _rpA = a as RealParameter;
			RealParameter _rpB = b as RealParameter;
			TextParameter _tpA = a as TextParameter;
			TextParameter _tpB = b as TextParameter;
			if (_rpA != null)
			{
				if (_rpB != null)
				{
					ParameterInTestCompatibleTypes _pitct_rpA = _rpA.m_parameter.Compatible;
					if (_pitct_rpA != ParameterInTestCompatibleTypes.AEqualB)
					{
						if (_pitct_rpA != ParameterInTestCompatibleTypes.AMoreB)
						{
							if (_pitct_rpA != ParameterInTestCompatibleTypes.AMoreEqualB)
							{
								if (_pitct_rpA != ParameterInTestCompatibleTypes.ALessB)
								{
									if (_pitct_rpA == ParameterInTestCompatibleTypes.ALessEqualB)
									{
										result = _rpA.Value <= _rpB.Value;
									}
								}
								else
								{
									result = _rpA.Value < _rpB.Value;
								}
							}
							else
							{
								result = _rpA.Value >= _rpB.Value;
							}
						}
						else
						{
							result = _rpA.Value > _rpB.Value;
						}
					}
					else
					{
						result = _rpA.Value == _rpB.Value;
					}
				}
			}
			else
			{
				if (_rpB == null)
				{
					if (_tpA != null)
					{
						if (_tpB != null)
						{
							ParameterInTestCompatibleTypes _pitct_0 = _tpA.m_parameter.Compatible;
							if (_pitct_0 != ParameterInTestCompatibleTypes.AEqualB)
							{
								if (_pitct_0 == ParameterInTestCompatibleTypes.AMoreB
								  || _pitct_0 == ParameterInTestCompatibleTypes.ALessB)
								{
									// Strings are not ordered here: the more and less modes both
									// test only that the values differ.
									result = (string.Equals(_tpA.Value, _tpB.Value) == false);
								}
							}
							else
							{
								result = string.Equals(_tpA.Value, _tpB.Value);
							}
						}
					}
				}
			}
			return result;
		}
		#endregion

		#region readonly-properties

		protected TypeParameter Parameter
		{
			get { return this.m_parameter; }
		}
		#endregion
	}
}
