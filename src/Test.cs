using UnityEngine;

public class Test : MonoBehaviour
{

	// Use this for initialization
	void Start ()
	{
		// Loads the prefab named "Gesture" from a Resources folder and spawns one copy on start.
		Object.Instantiate(Resources.Load("Gesture"));
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
}
