using UnityEngine;

public class storeController : MonoBehaviour
{
	// The bought items, loaded from PlayerPrefs "DogCount".
	public static int DogCount;
}
