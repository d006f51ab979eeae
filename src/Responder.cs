/// <summary>
/// The two handlers of a load: Result with what was loaded, Fault with what went wrong. Either may
/// be null.
/// </summary>
public class Responder
{
	private ResultHandler resultHandler;
	private FaultHandler faultHandler;

	public Responder(ResultHandler result, FaultHandler fault)
	{
		resultHandler = result;
		faultHandler = fault;
	}

	public void Result(string url, object result)
	{
		if (resultHandler != null) resultHandler(url, result);
	}

	public void Fault(string url, object fault)
	{
		if (faultHandler != null) faultHandler(url, fault);
	}
}
