/*
 * Reads the raw horizontal and vertical input axes for players one and two as movement vectors.
 */
using UnityEngine;

public class InputManager : MonoBehaviour
{
	public static Vector2 GetP1Move() { return new Vector2( Input.GetAxisRaw( "P1H" ), Input.GetAxisRaw( "P1V" ) ); }
	public static Vector2 GetP2Move() { return new Vector2( Input.GetAxisRaw( "P2H" ), Input.GetAxisRaw( "P2V" ) ); }
}
