/*
 * A powerup object holding a private id and description.
 */
using UnityEngine;

public class Powerup : MonoBehaviour {
	
	private int id;
	private string description;
	
	
}
