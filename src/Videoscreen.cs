/*
 * Shows one renderer in screens at a time, switching to the next every screenTime seconds and
 * wrapping, so three screens run 0, 1, 2, 0. Start needs at least one screen. Time past zero is
 * dropped when the timer resets.
 */
using UnityEngine;

// Videoscreen: Cycles texture of a screen, like for security camera

public class Videoscreen : MonoBehaviour
{
    public MeshRenderer[] screens;
    public float screenTime = 1;

    int index;
    float time;

	public void Start()
    {
        foreach (Renderer screen in screens)
        {
            screen.enabled = false;
        }
        screens[0].enabled = true;

        index = 0;
        time = screenTime;
	}
	
	public void Update()
    {
        time -= Time.deltaTime;
        if (time > 0)
        {
            return;
        }

        screens[index].enabled = false;
        index = (index + 1) % screens.Length;
        screens[index].enabled = true;

        time = screenTime;
	}
}
