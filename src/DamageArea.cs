/*
 * Trigger zone that calls Rules.StartKill when the living player enters it.
 */
using UnityEngine;

public class DamageArea : MonoBehaviour
{
	private Rules rules;

	void Start()
	{
		rules = GameObject.Find("Rules").GetComponent<Rules>();
	}

	// Update is called once per frame
	void Update()
	{

	}

	private void OnTriggerEnter2D(Collider2D col)
	{
		// The player is matched by GameObject name, so any collider sharing that name also
		// triggers the kill.
		if (rules.isPlayerAlive && col.name == rules.player.name)
		{
			rules.StartKill();
		}
	}
}
