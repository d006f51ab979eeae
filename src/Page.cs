using UnityEngine;

public class Page : MonoBehaviour
{
	public int newsId;

	public Page()
	{
	}

	private void Start()
	{
	}

	private void Update()
	{
	}
}
