using Xunit;

public class ExpressionTests
{
	// A formula that does not parse evaluates to 0 (Expression.Evaluate's error path), and the error is
	// told.
	[Fact]
	public void AFormulaThatDoesNotParseEvaluatesToZero()
	{
		Assert.Contains("Expression [2*(3]", Farm.Logged(() => Assert.Equal(0d, new Expression("2*(3").Evaluate())));
	}
}
