/// <summary>
/// GET is 0, so a default-initialized RequestType reads as GET.
/// </summary>
public enum RequestType
{
	GET = 0,
	POST = 1,
}
