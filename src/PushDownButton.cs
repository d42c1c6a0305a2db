/*
 * A button that sinks over pushTime when pushed, stays down until downTime has passed, then snaps
 * back up. It notifies an optional target when it is fully down, at the warning point and when it
 * is released, and it ticks faster once the warning point is reached.
 */
using UnityEngine;
using System.Collections;

public class PushDownButton: MonoBehaviour
{
	public float pushTime = 0.3f;
	public float pushDistance = 0.13f;
	public float downTime = 10f;
	public float warnTime = 3f;
	public AudioClip ticksSound;
	public PushDownButtonTarget target;	// can be null

	private Transform thisTransform;
	private bool activated;
	private bool isDown;
	private bool sentWarning;

	public void Awake()
	{
		thisTransform = transform;
	}

	public void PushDown(RaycastHit hitInfo)
	{
		// Pushes are ignored while an activation is already running.
		if (activated)
			return;

		activated = true;
		StartCoroutine(AnimateButton());
	}

	private IEnumerator AnimateButton()
	{
		isDown = false;
		sentWarning = false;

		Vector3 startPosition = thisTransform.position;
		Vector3 endPosition = startPosition - Vector3.up * pushDistance;
		float time = 0;

		while (time <= downTime)
		{
			time += Time.deltaTime;

			// Example: with pushTime 0.3, at time 0.15 the button is halfway down; from 0.3 on it
			// stays fully down.
			float v = time / pushTime;
			if (v > 1)
				v = 1;

			thisTransform.position = Vector3.Lerp(startPosition, endPosition, v);

			if (!isDown && v == 1)
			{
				isDown = true;

				if (target)
					target.ButtonDown();

				audio.clip = ticksSound;
				audio.pitch = 1;
				audio.Play();	// ticking on
			}

			// Example: with downTime 10 and warnTime 3, the warning fires at 7 seconds and the
			// ticking pitch rises.
			if (!sentWarning && time >= downTime - warnTime)
			{
				sentWarning = true;

				if (target)
					target.ButtonWarning();

				audio.pitch = 1.3f;	// speed ticking up
			}

			yield return null;
		}

		activated = false;
		thisTransform.position = startPosition;

		if (target)
			target.ButtonUp();

		audio.Stop();	// ticking off
	}
}
