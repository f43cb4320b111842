using UnityEngine;

public class NGController : MonoBehaviour
{
	// Where the neighbour's request shows, and where its coins appear.
	public Transform extraPointGO;
	public Transform starPointGO;
}
