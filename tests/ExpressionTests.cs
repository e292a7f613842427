using System;
using System.IO;
using Xunit;

public class ExpressionTests
{
	// A formula that does not parse evaluates to 0 (Expression.Evaluate's error path), and the error is
	// told.
	[Fact]
	public void AFormulaThatDoesNotParseEvaluatesToZero()
	{
		TextWriter error = Console.Error;
		StringWriter log = new StringWriter();
		Console.SetError(log);
		try
		{
			Assert.Equal(0d, new Expression("2*(3").Evaluate());
		}
		finally
		{
			Console.SetError(error);
		}
		Assert.Contains("Expression [2*(3]", log.ToString());
	}
}
