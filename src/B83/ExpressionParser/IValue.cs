#define USE_EXCEPTIONS

using System.Collections.Generic;
using System.Linq;

namespace B83.ExpressionParser
{
	/// <summary>
	/// Represent a value that can be accessed like a variable in expressions.
	/// </summary>
	public interface IValue
	{
		double Value { get; }
	}

	/// <summary>
	/// Represent a constant value (used internally in the expression)
	/// </summary>
	public class Number : IValue
	{
		public Number( double aValue )
		{
			m_Value = aValue;
		}

		public double Value
		{
			get { return m_Value; }
			set { m_Value = value; }
		}

		public override string ToString()
		{
			return m_Value.ToString();
		}

		private double m_Value;
	}
	/// <summary>
	/// represents a sum operation, takes an arbitrary number of argument.
	/// </summary>
	public class OperationSum : IValue
	{
		public OperationSum( params IValue[] aValues )
		{   
			List<IValue> parts = new List<IValue>( aValues.Length );
			foreach( var value in aValues )
			{
				var o = value as OperationSum;
				if( o != null )
					parts.AddRange( o.m_Values );
				else
					parts.Add( value );
			}
			m_Values = parts.ToArray();
		}
		public double Value
		{
			get
			{
				double result = 0;
				foreach( var value in m_Values )
				{
					result +=  value.Value;		
				}
				return result;
			}
		}

		public override string ToString()
		{
			return "( " + string.Join( " + ", m_Values.Select( v => v.ToString() ) ) + " )";
		}

		private IValue[] m_Values;
	}

	/// <summary>
	/// represents a multiply operation, takes an arbitrary number of arguments.
	/// </summary>
	public class OperationProduct : IValue
	{
		public OperationProduct( params IValue[] aValues )
		{
			m_Values = aValues;
		}
		public double Value
		{
			get
			{
				return m_Values.Select( v => v.Value ).Aggregate( ( v1, v2 ) => v1 * v2 );
			}
		}

		public override string ToString()
		{
			return "( " + string.Join( " * ", m_Values.Select( v => v.ToString() ) ) + " )";
		}

		private IValue[] m_Values;
	}
}
