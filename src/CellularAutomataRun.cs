/*
 * Inspector-set settings for an automata run: an iteration count and a list of rule strings, with
 * no behaviour.
 */
using UnityEngine;

public class CellularAutomataRun : MonoBehaviour
{
	#region Fields

	public int iterations;
	public string[] ruleStrings = new [] {
		"0,1:>2,1,1",
		"0,2:>2,2,1",
		"0,3:>2,3,1",
		"1,2:>5,2,1",
		"1,3:>5,3,1",
		"2,1:>5,1,1",
		"2,3:>5,3,1",
		"3,1:>5,1,1",
		"3,2:>5,2,1",
	};

	#endregion Fields
}
