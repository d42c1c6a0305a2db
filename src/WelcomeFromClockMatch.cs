/*
 * Only holds references assigned in the Inspector; its Awake and Start bodies are empty.
 */
using UnityEngine;

public class WelcomeFromClockMatch : MonoBehaviour {
  public Transform textNoAction;
  public Transform placement;
  public Transform resultPlacement;
  public Material correct;
  public Transform[] prefabs = new Transform[9];

  void Awake() {
  }

  // Use this for initialization
  void Start () {
  }
}
