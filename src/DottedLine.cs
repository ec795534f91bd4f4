/*
 * Places and scales a child circle and toggles it; Abandon passes the object to Alpha.GOPool, then
 * deactivates it.
 */
using UnityEngine;

public class DottedLine : MonoBehaviour
{
	[SerializeField]
	private GameObject circle;

	public void InitializeCircle(Vector3 position, Vector3 circleScale)
	{
		this.circle.transform.position = position;
		this.circle.transform.localScale = circleScale;
	}

	public void SetCircleActive(bool active)
	{
		this.circle.SetActive(active);
	}

	public void Abandon()
	{
		Alpha.GOPool.Abandon(this.gameObject);
		this.gameObject.SetActive(false);
	}
}
