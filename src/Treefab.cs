/*
 * Counts instances as they wake; the first Start logs the count once, since both statics are
 * shared.
 */
using UnityEngine;

public class Treefab : MonoBehaviour {
	private static int numTrees = 0;
	private static bool printed = false;
	
	void Awake(){
		Treefab.numTrees++;
	}
	
	void Start () {
		if(!printed){
			Debug.Log("Number of active trees: " + Treefab.numTrees);
			printed = true;
		}
		
	}
	
}
