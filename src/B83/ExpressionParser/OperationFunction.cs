using System;

namespace B83.ExpressionParser
{
	/// <summary>
	/// represents a named function of one argument, e.g. round( x ).
	/// </summary>
	public class OperationFunction : IValue
	{
		public OperationFunction( string aName, Func<double, double> aFunction, IValue aArgument )
		{
			m_Name = aName;
			m_Function = aFunction;
			m_Argument = aArgument;
		}
		public double Value
		{
			get { return m_Function( m_Argument.Value ); }
		}

		public override string ToString()
		{
			return m_Name + "( " + m_Argument + " )";
		}

		private string m_Name;
		private Func<double, double> m_Function;
		private IValue m_Argument;
	}
}
