/*
 * Holds the 1-based level number that LevelScroller assigns to each element.
 */
using UnityEngine;

public class Levels : MonoBehaviour {

	public int levelIndex;
}
