using System;

namespace B83.ExpressionParser
{
	/// <summary>
	/// represents a power operation, the base raised to the exponent (a division multiplies by the divisor ^ -1).
	/// </summary>
	public class OperationPower : IValue
	{
		public OperationPower( IValue aBase, IValue aExponent )
		{
			m_Base = aBase;
			m_Exponent = aExponent;
		}
		public double Value
		{
			get { return Math.Pow( m_Base.Value, m_Exponent.Value ); }
		}

		public override string ToString()
		{
			return "( " + m_Base + " ^ " + m_Exponent + " )";
		}

		private IValue m_Base;
		private IValue m_Exponent;
	}
}
