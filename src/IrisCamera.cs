/*
 * Drives an iris transition by animating the material's "_Radius" float between closed and open.
 * FadeIn opens the iris after a 0.1 s delay, tells the GameManager it has finished, then destroys
 * this object. FadeOutToLevel closes the iris and then loads the given level.
 */
using UnityEngine;
using System.Collections;

public class IrisCamera : MonoBehaviour
{
	public float fadeTime = 0.5f;
	public Material irisMaterial;
	public float open = 1.0f;
	public float closed;
	private GameManager gameManager;
	
	public void Awake()
	{
		GameObject levelManagerGameObject = GameObject.Find("__LevelManager");
		LevelManager levelManager = levelManagerGameObject.GetComponent<LevelManager>();
		this.gameManager = levelManager.GetGameManager();
	}

	public void FadeIn()
	{
		// The start radius is set immediately, so the frames before the coroutine's first step
		// already show it.
		irisMaterial.SetFloat("_Radius", this.closed);
		StartCoroutine(DoFadeIn());
	}

	public void FadeOutToLevel(int level)
	{
		irisMaterial.SetFloat("_Radius", this.open);
		StartCoroutine(DoFadeOutToLevel(level));
	}
	
	IEnumerator DoFadeIn()
	{
		yield return new WaitForSeconds(0.1f);
		float time = 0.0f;
		while (time <= this.fadeTime) {
			// Yielding at the top of the loop starts the animation on the next frame. The final
			// pass clamps to 1, so the radius ends exactly at open.
			yield return null;
			time += Time.deltaTime;
			float a = time / this.fadeTime;
			if (a > 1.0f)
				a = 1.0f;
			this.irisMaterial.SetFloat("_Radius", Mathf.Lerp(this.closed, this.open, a));
		}
		this.gameManager.FadeInFinished();
		Destroy(base.gameObject);
	}
	
	IEnumerator DoFadeOutToLevel(int level)
	{
		float time = 0.0f;
		while (time <= this.fadeTime) {
			yield return null;
			time += Time.deltaTime;
			float v = time / this.fadeTime;
			if (v > 1.0f)
				v = 1.0f;
			this.irisMaterial.SetFloat("_Radius", Mathf.Lerp(this.open, this.closed, v));
		}
		// Loaded only after the iris is fully closed.
		Application.LoadLevel(level);
	}
}
