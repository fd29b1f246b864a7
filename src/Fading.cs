using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// On "Main Camera": the screen fade before and after a scene change; alpha is the fade
/// (0 clear, 1 black).
/// </summary>
public class Fading : MonoBehaviour {

	public float fadeSpeed = 0.8f;
	public float alpha = 1f;
	// -1 fades in, 1 fades out.
	private int fadeDir = -1;

	void OnEnable()
	{
		SceneManager.sceneLoaded += OnLevelFinishedLoading;
	}

	void OnDisable()
	{
		SceneManager.sceneLoaded -= OnLevelFinishedLoading;
	}

	void Update () 
	{
		alpha += fadeDir * fadeSpeed * Time.deltaTime;
		alpha = Mathf.Clamp01(alpha);
	}

	/// <summary>
	/// Returns the fade speed, which the callers multiply into their wait.
	/// </summary>
	public float BeginFade(int direction)
	{
		fadeDir = direction;
		return fadeSpeed;
	}

	void OnLevelFinishedLoading(Scene scene, LoadSceneMode mode)
	{
		BeginFade(-1);
	}
}
