/*
 * Holds the tutorial phase as one static integer shared game-wide.
 */
using UnityEngine;

public class TutorialController : MonoBehaviour
{
	public static int PhaseIndex;
}
