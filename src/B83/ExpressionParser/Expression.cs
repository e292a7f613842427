using System.Collections.Generic;

namespace B83.ExpressionParser
{
	/// <summary>
	/// A parsed formula: its value tree and the named parameters it reads.
	/// </summary>
	public class Expression : IValue
	{
		public Dictionary<string, Number> Parameters = new Dictionary<string, Number>();
		public IValue ExpressionTree;

		public double Value
		{
			get { return ExpressionTree.Value; }
		}

		public static Expression Parse( string aExpression )
		{
			return new ExpressionParser().Parse( aExpression );
		}
	}
}
