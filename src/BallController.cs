/*
 * Holds a list of balls, each with its sound clips, and an index.
 */
using UnityEngine;

public class BallController : MonoBehaviour
{
	[System.Serializable]
	public class Ball
	{
		public AudioClip[] sfx;
	}

	public Ball[] balls;
	public int BallIndex;
}
