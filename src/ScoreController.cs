/*
 * Writes the current head total, GlobalEvents.AllHead, into this object's TextMesh.
 */
using UnityEngine;

public class ScoreController : MonoBehaviour
{
	public void updateHeadText()
	{
		GetComponent<TextMesh>().text = GlobalEvents.AllHead.ToString();
	}
}
