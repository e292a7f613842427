// Stand-in for the Facebook SDK's call results (Facebook.Unity.IResult, ILoginResult): the error, if any.
namespace Facebook.Unity
{
	public interface IResult
	{
		string Error { get; }
	}

	public interface ILoginResult : IResult
	{
	}

	class Result : ILoginResult
	{
		public Result(string error)
		{
			Error = error;
		}

		public string Error { get; private set; }
	}
}
