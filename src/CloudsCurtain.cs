/*
 * Builds two banks of procedural clouds on Start and slides them together and apart as a screen
 * transition, with a level ribbon that shows the round and, when beaten, the high score. Start
 * sets the layout and timing values, generates the curtains and opens them instantly, so the
 * object starts hidden. Closing moves the ribbon in first, and after ribbonMoveDuration plus
 * waitDuration the clouds slide to their recorded home positions; opening runs in the reverse
 * order. After an animated call, isAnimating stays true until a DOTween sequence callback timed to
 * the longest step clears it.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class CloudsCurtain : MonoBehaviour
{
	public Material cloudMat;

	private bool isAnimating;

	private List<GameObject> leftCurtain;
	/// <summary>
	/// Home local position of each left cloud, at the same index as leftCurtain; MoveCloudsIn
	/// returns clouds here and MoveCloudsOut offsets from it.
	/// </summary>
	private List<Vector3> leftCurtainCloudPositions;
	
	private List<GameObject> rightCurtain;
	private List<Vector3> rightCurtainCloudPositions;

	public GameObject levelRibbon;
	public GameObject levelText;
	public GameObject highScore;

	/// <summary>
	/// Start sets 8 rows and 16 columns, so each curtain holds 128 clouds.
	/// </summary>
	private int numCloudsPerRowPerCurtain;

	private int numCloudsPerColPerCurtain;

	private Vector3 averageCloudSize;

	private float cloudMoveMinDuration;

	private float cloudMoveMaxDuration;

	private float ribbonMoveDuration;

	private float waitDuration;

	/// <summary>
	/// Start replaces this value with 30 before any curtain is built or moved.
	/// </summary>
	private float distanceToHide = 20f;

	private void Start() {
		numCloudsPerRowPerCurtain = 8;
		numCloudsPerColPerCurtain = 16;

		averageCloudSize = new Vector3(5f, 1.0f, 3f);

		distanceToHide = 30f;

		cloudMoveMinDuration = 0.5f;
		cloudMoveMaxDuration = 1.5f;

		ribbonMoveDuration = 1f;

		waitDuration = 1f;
		
		MakeCloudCurtains();
		OpenWithAnimation(false);
	}

	public bool IsAnimating() {
		return isAnimating;
	}

	/// <summary>
	/// With the Start values this is 1.5 + 1 + 1 = 3.5 seconds, which is when the last tween of
	/// either transition can end.
	/// </summary>
	public float GetAnimatedDuration() {
		return cloudMoveMaxDuration + ribbonMoveDuration + waitDuration;
	}

	private void OnCurtainOpened() {
		isAnimating = false;
	}

	private void OnCurtainClosed() {
		isAnimating = false;
	}

	private void ShowCurtain() {
		gameObject.SetActive(true);
	}

	private void HideCurtain() {
		gameObject.SetActive(false);
	}

	public void OpenWithAnimation(bool animated) {
		
		// Does nothing until MakeCloudCurtains has filled both lists.
		if (leftCurtain == null || leftCurtain.Count == 0 || rightCurtain == null || rightCurtain.Count == 0) {
			return;
		}

		ShowCurtain();

		if (animated)
		{
			isAnimating = true;
			
			Sequence s = DOTween.Sequence();
			// The two intervals total 3.5 seconds, the end of the delayed ribbon tween, before the
			// curtain object is deactivated.
			s.AppendInterval(ribbonMoveDuration);
			s.AppendInterval(cloudMoveMaxDuration + waitDuration);

			s.AppendCallback(() => {
				OnCurtainOpened();
				
				HideCurtain();
			});
		}
		else
		{
			// Without animation the object is deactivated at once; the calls below still set the
			// children's positions while it is inactive.
			OnCurtainOpened();

			HideCurtain();
		}

		// Clouds start moving out immediately, while the ribbon tween is delayed until they have
		// gone.
		MoveCloudsOut(animated);
		
		MoveRibbonOut(animated);
	}

	public void CloseWithAnimation(bool animated) {
		
		if (leftCurtain == null || leftCurtain.Count == 0 || rightCurtain == null || rightCurtain.Count == 0) {
			return;
		}

		ShowCurtain();

		if (animated)
		{
			isAnimating = true;
			
			Sequence s = DOTween.Sequence();

			// Play highscore sfx
			s.AppendInterval(1.0f);
			// One second into closing, the applause plays if the current score beats a positive
			// best score.
			s.AppendCallback(() => {
				if (IsHighscore()) {
					SoundManager.Instance.PlaySfx(SoundManager.Instance.highscoreApplauseSound);
				}
			});
			// Pads the sequence to GetAnimatedDuration so isAnimating clears only after the
			// slowest cloud can have arrived.
			s.AppendInterval(GetAnimatedDuration() - 1.0f);
			
			s.AppendCallback(() => {
				OnCurtainClosed();
			});
		}
		else
		{
			// Closing without animation leaves the curtain visible; only opening hides it.
			OnCurtainClosed();
		}

		MoveCloudsIn(animated);
		
		MoveRibbonIn(animated);
	}
	
	private void MoveCloudsIn(bool animated) {
		for (int i = 0; i < leftCurtain.Count; i++) {
			Vector3 finalPos = leftCurtainCloudPositions[i];
			
			if (animated) {
				// Each cloud draws its own duration between 0.5 and 1.5 seconds so the curtain
				// closes unevenly, and all of them wait 2 seconds for the ribbon and the pause.
				float duration = UnityEngine.Random.Range(cloudMoveMinDuration, cloudMoveMaxDuration);
				leftCurtain[i].transform.DOLocalMove(finalPos, duration)
					.SetEase(Ease.OutQuad)
					.SetDelay(ribbonMoveDuration + waitDuration);
			} else {
				leftCurtain[i].transform.localPosition = finalPos;
			}
		}

		for (int i = 0; i < rightCurtain.Count; i++) {
			Vector3 finalPos = rightCurtainCloudPositions[i];
			
			if (animated) {
				float duration = UnityEngine.Random.Range(cloudMoveMinDuration, cloudMoveMaxDuration);
				rightCurtain[i].transform.DOLocalMove(finalPos, duration)
					.SetEase(Ease.OutQuad)
					.SetDelay(ribbonMoveDuration + waitDuration);
			} else {
				rightCurtain[i].transform.localPosition = finalPos;
			}
		}
	}

	private void MoveCloudsOut(bool animated) {
	
		for (int i = 0; i < leftCurtain.Count; i++) {
			// The offset is world right expressed in the parent's local space, so left clouds
			// leave toward world left by 30 local units regardless of the parent's rotation.
			Vector3 finalPos = leftCurtainCloudPositions[i] - (leftCurtain[i].transform.parent.InverseTransformDirection(Vector3.right) * this.distanceToHide);
			
			if (animated) {
				float duration = UnityEngine.Random.Range(cloudMoveMinDuration, cloudMoveMaxDuration);
				leftCurtain[i].transform.DOLocalMove(finalPos, duration)
					.SetEase(Ease.InQuad);
			} else {
				leftCurtain[i].transform.localPosition = finalPos;
			}
		}

		for (int i = 0; i < rightCurtain.Count; i++) {
			// Mirror of the left side: right clouds leave toward world right.
			Vector3 finalPos = rightCurtainCloudPositions[i] + (rightCurtain[i].transform.parent.InverseTransformDirection(Vector3.right) * this.distanceToHide);
			
			if (animated) {
				var duration = UnityEngine.Random.Range(cloudMoveMinDuration, cloudMoveMaxDuration);
				rightCurtain[i].transform.DOLocalMove(finalPos, duration)
					.SetEase(Ease.InQuad);
			} else {
				rightCurtain[i].transform.localPosition = finalPos;
			}
		}
	}

	private bool IsHighscore() {
		// Requires an existing positive best score, so a run with no previous best never counts as
		// a high score.
		if (GameManager.Instance.bestScore > 0 && GameManager.Instance.score > GameManager.Instance.bestScore) {
			return true;
		}
		return false;
	}
	
	private void UpdateRibbonInfo() {

		ShowHighscore(IsHighscore());
		
		// currentLevel is shown counting from one, so level 0 reads "Round: 1".
		levelText.GetComponent<TextMesh>().text = $"Round: {GameManager.Instance.currentLevel+1}";
	}

	private void ShowHighscore(bool show) {
		highScore.SetActive(show);
		highScore.GetComponentInChildren<TextMesh>().text = $"High Score: {GameManager.Instance.score}";
	}

	private void MoveRibbonIn(bool animated) {

		UpdateRibbonInfo();

		// The ribbon's shown position is its parent's origin.
		Vector3 finalPos = Vector3.zero;

		if (animated) {
			float duration = ribbonMoveDuration;
			levelRibbon.transform.DOLocalMove(finalPos, duration)
				.SetEase(Ease.OutQuad);
		} else {
			levelRibbon.transform.localPosition = finalPos;
		}
	}

	private void MoveRibbonOut(bool animated) {
		
		UpdateRibbonInfo();

		// The hidden ribbon position is 30 units along world forward, expressed in the parent's
		// local space.
		Vector3 finalPos = levelRibbon.transform.parent.InverseTransformDirection(Vector3.forward) * this.distanceToHide;

		if (animated) {
			float duration = ribbonMoveDuration;
			levelRibbon.transform.DOLocalMove(finalPos, duration)
				.SetEase(Ease.InQuad)
				.SetDelay(cloudMoveMaxDuration + waitDuration);
		} else {
			levelRibbon.transform.localPosition = finalPos;
		}
	}

	private void MakeCloudCurtains() {
		
		// Runs once; later calls keep the existing clouds.
		if (leftCurtain != null || rightCurtain != null) {
			return;
		}

		leftCurtain = new List<GameObject>();
		leftCurtainCloudPositions = new List<Vector3>();

		rightCurtain = new List<GameObject>();
		rightCurtainCloudPositions = new List<Vector3>();

		// Left curtain
		for (int i = 0; i < numCloudsPerRowPerCurtain; i++) {
			
            for (int j = 0; j < numCloudsPerColPerCurtain; j++) {

				GameObject cloud = ProcedurallyGenerateCloud();
				// Rows step 2.5 units toward negative x, and columns step 1.5 units along z from j
				// - 8, so z runs from -12 to 10.5; height varies between 1 and 1.5 to break up the
				// layers.
				cloud.transform.position = transform.position + new Vector3(
					-i * (averageCloudSize.x / 2),
					UnityEngine.Random.Range(1f, 1.5f),
					(j - numCloudsPerColPerCurtain / 2) * (averageCloudSize.z / 2)
				);

				leftCurtain.Add(cloud);
				
				// The local position is recorded after placement because every tween and reset
				// works in local space.
				leftCurtainCloudPositions.Add(cloud.transform.localPosition);
            }
        }

		// Right curtain
		for (int i = 0; i < numCloudsPerRowPerCurtain; i++) {

			for (int j = 0; j < numCloudsPerColPerCurtain; j++) {

				GameObject cloud = ProcedurallyGenerateCloud();
				// Mirror of the left curtain on positive x; row 0 of both sides shares x = 0, so
				// the curtains meet in the middle.
				cloud.transform.position = transform.position + new Vector3(
					i * (averageCloudSize.x / 2),
					UnityEngine.Random.Range(1f, 1.5f),
					(j - numCloudsPerColPerCurtain / 2) * (averageCloudSize.z / 2)
				);

				rightCurtain.Add(cloud);
				
				rightCurtainCloudPositions.Add(cloud.transform.localPosition);
			}
		}
	}

	private GameObject ProcedurallyGenerateCloud()
	{
		// An empty parent groups the puffs so each cloud moves as one object.
		GameObject cloudPuffs = new GameObject();
		
		cloudPuffs.transform.SetParent(transform);

		var numPiecesPerCloud = UnityEngine.Random.Range(3, 6);
		List<GameObject> cloudPieces = new List<GameObject>();

		for (int i = 0; i < numPiecesPerCloud; i++) {

			GameObject cloudPiece = GameObject.CreatePrimitive(PrimitiveType.Sphere);
			
			Destroy(cloudPiece.GetComponent<SphereCollider>());
			
			cloudPiece.GetComponent<MeshRenderer>().receiveShadows = false;
			cloudPiece.GetComponent<MeshRenderer>().lightProbeUsage = UnityEngine.Rendering.LightProbeUsage.Off;
			cloudPiece.GetComponent<MeshRenderer>().reflectionProbeUsage = UnityEngine.Rendering.ReflectionProbeUsage.Off;
			cloudPiece.GetComponent<MeshRenderer>().shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;

			cloudPieces.Add(cloudPiece);

			cloudPiece.transform.SetParent(cloudPuffs.transform);
			
			cloudPiece.layer = LayerMask.NameToLayer("Environment");

			Material newMat = new Material(cloudMat);
			// These puffs can be more opaque than the standalone clouds, with alpha up to 0.75.
			newMat.color = new Color(1f, 1f, 1f, UnityEngine.Random.Range(0.25f, 0.75f));
			cloudPiece.GetComponent<MeshRenderer>().material = newMat;

			// With averageCloudSize of (5, 1, 3), the scales fall within 4 to 6, 0.75 to 1.25 and
			// 2.5 to 3.5.
			cloudPiece.transform.localScale = new Vector3(
				UnityEngine.Random.Range(averageCloudSize.x - 1f, averageCloudSize.x + 1f),
				UnityEngine.Random.Range(averageCloudSize.y - 0.25f, averageCloudSize.y + 0.25f),
				UnityEngine.Random.Range(averageCloudSize.z - 0.5f, averageCloudSize.z + 0.5f)
			);

			Vector3 pos;
			if (cloudPieces.Count == 0) {
				pos = transform.position;
			} else {
				GameObject otherCloudPiece = cloudPieces[UnityEngine.Random.Range(0, cloudPieces.Count)];
				pos = MiscUtil.RandomPointOnBoxPlanes(otherCloudPiece.transform.position, otherCloudPiece.transform.localScale);
			}
			cloudPiece.transform.position = pos;
		}

		cloudPieces.Clear();

		return cloudPuffs;
	}
}
