/*
 * Holds two per-menu flags set in the inspector; the component has no behavior of its own.
 */
using UnityEngine;

public class Menu : MonoBehaviour {
  public bool requiresBackgroundPanel;
  public bool blocksGameplay;
}
