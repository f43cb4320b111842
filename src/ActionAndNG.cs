using UnityEngine;

// One request of a neighbour: the action asked (1 up, 2 left, 3 down, 4 right) and who asks (1 girl, 2 oldman, 3 oldwoman, 4 drunky).
public class ActionAndNG
{
	public int actionIndex;
	public int NGIndex;
	public int variant;
	public string state;
	public GameObject actionGo;

	public void setVar(int _actionIndex, int _NGIndex, int _variant, string _state)
	{
		actionIndex = _actionIndex;
		NGIndex = _NGIndex;
		variant = _variant;
		state = _state;
	}
}
