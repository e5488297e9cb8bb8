/*
 * Holds an options menu whose Init method is empty.
 */
using UnityEngine;

public class MenuOptions : MonoBehaviour {

	private void Init(){
	}
}
