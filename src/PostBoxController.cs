public class PostBoxController : GUIController
{
	public PostBoxController()
	{
	}

	private void Awake()
	{
	}

	private void Start()
	{
	}

	private void Update()
	{
	}
}
