using System;
using System.Collections.Generic;
using System.Globalization;

namespace B83.ExpressionParser
{
	/// <summary>
	/// Builds the value tree of a formula: + * /, parentheses, numbers,
	/// named parameters and the functions below.
	/// </summary>
	public class ExpressionParser
	{
		private static readonly Dictionary<string, Func<double, double>> m_Functions = new Dictionary<string, Func<double, double>>
		{
			{ "round", Math.Round },
		};

		private string m_Text;
		private int m_Pos;
		private Expression m_Expression;

		public Expression Parse( string aExpression )
		{
			m_Text = aExpression;
			m_Pos = 0;
			m_Expression = new Expression();
			m_Expression.ExpressionTree = ParseSum();
			if( Peek() != '\0' )
				throw new FormatException( "Unexpected '" + Peek() + "' at " + m_Pos + " in: " + m_Text );
			return m_Expression;
		}

		// sum := product ( '+' product )*
		private IValue ParseSum()
		{
			IValue result = ParseProduct();
			while( Peek() == '+' )
			{
				Next();
				result = new OperationSum( result, ParseProduct() );
			}
			return result;
		}

		// product := primary ( ('*' | '/') primary )*
		private IValue ParseProduct()
		{
			IValue result = ParsePrimary();
			while( Peek() == '*' || Peek() == '/' )
			{
				bool divide = Next() == '/';
				IValue right = ParsePrimary();
				result = new OperationProduct( result, divide ? new OperationPower( right, new Number( -1 ) ) : right );
			}
			return result;
		}

		// primary := number | '(' sum ')' | name '(' sum ')' | name
		private IValue ParsePrimary()
		{
			char c = Peek();
			if( c == '(' )
			{
				Next();
				IValue inner = ParseSum();
				Expect( ')' );
				return inner;
			}
			int start = m_Pos;
			if( char.IsDigit( c ) || c == '.' )
			{
				while( m_Pos < m_Text.Length && ( char.IsDigit( m_Text[m_Pos] ) || m_Text[m_Pos] == '.' ) )
					m_Pos++;
				return new Number( double.Parse( m_Text.Substring( start, m_Pos - start ), CultureInfo.InvariantCulture ) );
			}
			if( char.IsLetter( c ) || c == '_' )
			{
				while( m_Pos < m_Text.Length && ( char.IsLetterOrDigit( m_Text[m_Pos] ) || m_Text[m_Pos] == '_' ) )
					m_Pos++;
				string name = m_Text.Substring( start, m_Pos - start );
				if( Peek() == '(' )
				{
					Func<double, double> function;
					if( !m_Functions.TryGetValue( name.ToLowerInvariant(), out function ) )
						throw new FormatException( "Unknown function '" + name + "' in: " + m_Text );
					Next();
					IValue argument = ParseSum();
					Expect( ')' );
					return new OperationFunction( name, function, argument );
				}
				Number parameter;
				if( !m_Expression.Parameters.TryGetValue( name, out parameter ) )
				{
					parameter = new Number( 0 );
					m_Expression.Parameters.Add( name, parameter );
				}
				return parameter;
			}
			throw new FormatException( "Unexpected '" + c + "' at " + m_Pos + " in: " + m_Text );
		}

		// the next non-blank character, '\0' at the end
		private char Peek()
		{
			while( m_Pos < m_Text.Length && char.IsWhiteSpace( m_Text[m_Pos] ) )
				m_Pos++;
			return m_Pos < m_Text.Length ? m_Text[m_Pos] : '\0';
		}

		private char Next()
		{
			char c = Peek();
			m_Pos++;
			return c;
		}

		private void Expect( char aChar )
		{
			if( Next() != aChar )
				throw new FormatException( "Expected '" + aChar + "' in: " + m_Text );
		}
	}
}
