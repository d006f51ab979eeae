/// <summary>
/// The result of a finished download: Response is the finished WWW.
/// </summary>
public class AsyncToken
{
	public object Response;

	public AsyncToken(object response)
	{
		Response = response;
	}
}
