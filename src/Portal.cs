/*
 * A level exit trigger: isActiveAtStart decides in Start whether its sprite and collider are on.
 * When a collider named like rules.player enters while the player is alive, it calls
 * rules.GoToNextLevel.
 */
using UnityEngine;

public class Portal : MonoBehaviour {

	public bool isActiveAtStart;
	private Rules rules;

	private void Start() {
		rules = GameObject.Find("Rules").GetComponent<Rules>();
		if(isActiveAtStart) {
			Activate();
		} else {
			Deactivate();
		}
	}

	private void OnTriggerEnter2D(Collider2D col) {
		if(rules.CheckPlayerAlive()) {
			if(col.gameObject.name == rules.player.name) {
				rules.GoToNextLevel();
			}
		}
	}

	public void Activate() {
		GetComponent<SpriteRenderer>().enabled = true;
		GetComponent<BoxCollider2D>().enabled = true;
	}

	public void Deactivate() {
		GetComponent<SpriteRenderer>().enabled = false;
		GetComponent<BoxCollider2D>().enabled = false;
	}
}
