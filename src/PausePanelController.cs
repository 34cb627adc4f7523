/*
 * Handles the pause overlay: a tap or click that raycasts onto this object resumes the game, and
 * its buttons open options or replay.
 */
using UnityEngine;

public class PausePanelController : MonoBehaviour {

	void Update() {
		if (Input.touchCount > 0) {
			if (Input.GetTouch (0).phase == TouchPhase.Began) {
				Ray ray = Camera.main.ScreenPointToRay(Input.GetTouch(0).position);
				RaycastHit hit;
				if (Physics.Raycast(ray, out hit)) {
					// The hit test compares GameObject names, not references, so any collider
					// whose object has this object's name counts. It needs a 3D collider and
					// Camera.main.
					if (hit.transform.gameObject.name == this.gameObject.name) {
						GameManager.Instance.ResumeGame();
					}
				}
			}
		}

		if (Input.GetButtonDown("Fire1")) {
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			RaycastHit hit;
			if (Physics.Raycast(ray, out hit)) {
				if (hit.transform.gameObject.name == this.gameObject.name) {
					GameManager.Instance.ResumeGame();
				}
			}
		}

	}

	public void OnButtonOptions() {
		UIManager.Instance.ShowOptions ();
		SoundManager.Instance.PlaySfx (SoundManager.Instance.buttonClickSound);
	}

	public void OnButtonReplay() {
		UIManager.Instance.ShowLoading ();
		SoundManager.Instance.PlaySfx (SoundManager.Instance.buttonClickSound);
	}

	/// <summary>
	/// Unlike the raycast path in Update, this handler also closes the pause panel.
	/// </summary>
	public void OnTapToResume() {
		GameManager.Instance.ResumeGame();
		UIManager.Instance.ClosePause ();
		Debug.Log ("Playing Screen");
	}
		
}
