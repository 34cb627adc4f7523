using UnityEngine;

public class PausePanelController : MonoBehaviour {

	void Update() {
		if (Input.touchCount > 0) {
			if (Input.GetTouch (0).phase == TouchPhase.Began) {
				Ray ray = Camera.main.ScreenPointToRay((Vector3)Input.GetTouch(0).position);
				RaycastHit hit;
				if (Physics.Raycast(ray, out hit)) {
					if (hit.transform.gameObject.name == this.gameObject.name) {
						Singleton<GameManager>.Instance.ResumeGame();
					}
				}
			}
		}

		if (Input.GetButtonDown("Fire1")) {
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			RaycastHit hit;
			if (Physics.Raycast(ray, out hit)) {
				if (hit.transform.gameObject.name == this.gameObject.name) {
					Singleton<GameManager>.Instance.ResumeGame();
				}
			}
		}

	}

	public void OnButtonOptions() {
		Singleton<UIManager> .Instance.ShowOptions ();
		Singleton<SoundManager> .Instance.PlaySfx (Singleton<SoundManager> .Instance.buttonClickSound);
	}

	public void OnButtonReplay() {
		Singleton<UIManager>.Instance.ShowLoading ();
		Singleton<SoundManager> .Instance.PlaySfx (Singleton<SoundManager> .Instance.buttonClickSound);
	}

	public void OnTapToResume() {
		Singleton<GameManager>.Instance.ResumeGame();
		Singleton<UIManager>.Instance.ClosePause ();
		Debug.Log ("Playing Screen");
	}
		
}
