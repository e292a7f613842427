using Xunit;

public class ExpressionTests
{
	[Fact]
	public void EvaluatesFormulaWithParameters()
	{
		Assert.Equal(22d, new Expression("a*2+b^2").Evaluate(Expression.Arg.Make("a", 3), Expression.Arg.Make("b", 4)));
		// the festival wait time: round(100 / 1.5) * 30
		Assert.Equal(2010d, new Expression("round(p / (1 + 0.1 * l)) * 30").Evaluate(Expression.Arg.Make("p", 100), Expression.Arg.Make("l", 5)), 9);
	}

	[Fact]
	public void KeepsPrecedenceParenthesesAndUnaryMinus()
	{
		Assert.Equal(14d, new Expression("2+3*4").Evaluate());
		Assert.Equal(20d, new Expression("(2+3)*4").Evaluate());
		Assert.Equal(-4d, new Expression("-2^2").Evaluate());
		Assert.Equal(1.5d, new Expression("10-2*4+-1/2").Evaluate());
		Assert.Equal(0d, new Expression("2*(3").Evaluate());
	}
}
