/*
 * Forwards health, experience and jewel updates from GameManager to the HUD widgets, and shows or
 * hides the whole HUD by toggling its camera. Raising the videogame count also triggers the
 * level-up display.
 */
using UnityEngine;

public class HUD : MonoBehaviour {
	
	public HudHealth health;
	public HudNumber videogames;
	public HudNumber jewels;
	public HudLevelUp levelUp;
	public Camera hudCamera;
	
	public void SetHealth(int n) {
		health.SetHealth(n);
	}
	
	public void IncreaseHealthTo(int n) {
		health.IncreaseHealthTo(n);
	}
	
	public void DecreaseHealthTo(int n) {
		health.DecreaseHealthTo(n);
	}
	
	public void SetVideogames(int n) {
		videogames.SetNumberTo(n);
	}
	
	public void IncreaseVideogamesTo(int n) {
		videogames.IncreaseNumberTo(n);
		levelUp.ShowLeveledUpTo(n);
	}
	
	public void SetJewels(int n) {
		jewels.SetNumberTo(n);
	}
	
	public void IncreaseJewelsTo(int n) {
		jewels.IncreaseNumberTo(n);
	}
	
	public void DecreaseJewelsTo(int n) {
		jewels.DecreaseNumberTo(n);
	}
	
	public void Show() {
		hudCamera.enabled = true;
	}
	
	public void Hide() {
		hudCamera.enabled = false;
	}
}
