/*
 * Picks a random index from 0 to Length − 1 into background when the component starts.
 */
using UnityEngine;

public class scr_randomBackground : MonoBehaviour {
	public Texture[] background;
	public MeshRenderer renderer;

	private int currentIndex;

	private void Start() {
		currentIndex = Random.Range( 0, background.Length );

	}
}
