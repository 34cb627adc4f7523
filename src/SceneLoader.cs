/*
 * Loads a scene by build index after a 2 s delay, loading asynchronously and yielding each frame
 * until it finishes.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneLoader : MonoBehaviour
{
	public void SwitchToScene(int sceneId)
    {
		StartCoroutine(LoadNewScene(sceneId));
	}

	IEnumerator LoadNewScene(int sceneId)
    {
		yield return new WaitForSeconds(2);

		AsyncOperation async = SceneManager.LoadSceneAsync(sceneId);

		while(!async.isDone)
        {
			yield return null;
        }
	}
}
