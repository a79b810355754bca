/*
 * Stores an object's page index. Reads return zero until it is set.
 */
using UnityEngine;

public class MarkedIndex : MonoBehaviour {
	
	int markedIndex;
	
	void Start () {
	
	}
	
	public void SetObjectIndexInPage(int index)
	{
		  markedIndex = index;
	}
	
	public int GetObjectIndexInPage()
	{
		return markedIndex;
	}
}
