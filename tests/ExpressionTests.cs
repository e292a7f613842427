using Xunit;

public class ExpressionTests
{
	// A formula that does not parse evaluates to 0 (Expression.Evaluate's error path).
	[Fact]
	public void AFormulaThatDoesNotParseEvaluatesToZero()
	{
		Assert.Equal(0d, new Expression("2*(3").Evaluate());
	}
}
