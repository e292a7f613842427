using UnityEngine;
using System;
using B83.ExpressionParser;

[System.Serializable]
public class Expression
{

	[SerializeField, Candlelight.PropertyBackingField(typeof(Expression), "Formula")]
	private string	formula;

	private B83.ExpressionParser.Expression exp;

	public Expression(string _formula)
	{
		formula = _formula;
	}

	/// <summary>
	/// the string representing the formula of the expression
	/// </summary>
	public string Formula
	{
		get
		{
			return formula;
		}	

		set
		{
			if (formula != value)
				exp = null;
			formula = value;
		}
	}
	

	/// <summary>
	/// helper structure to create arguments for the arguments arrays
	/// </summary>
	public struct Arg
	{
		public string Key;
		public double Value;

		public Arg(string _key, double _value)
		{
			Key = _key;
			Value = _value;
		}

		public static Arg Make(string _key, double _value)
		{
			return new Arg(_key, _value);
		}
	}
	
	public double Evaluate(params Arg[] _arguments ) 
	{
		try
		{
			if (exp == null)
			{	   
				exp = B83.ExpressionParser.Expression.Parse(Formula);
			}
			// feed the specified arguments to the expression as input.
			// required if the expression contains variables.
			if (_arguments != null)
			{
				foreach (var _arg in _arguments)
				{
					if (exp.Parameters.ContainsKey(_arg.Key))
					{
						exp.Parameters[_arg.Key].Value = _arg.Value;
					}
				}
			}

			// evaluate the result and return it
			return exp.Value;

		}
		catch (Exception ex)
		{
			Debug.LogError("Expression [" + Formula + "]: " + ex.Message);
			return 0d;
		}
	}
}
