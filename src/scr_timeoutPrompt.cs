/*
 * Animates a pop-up prompt and then removes it. The prompt starts invisible and tilted, spawns
 * smoke 0.3 units lower on z, scales up, straightens, drifts upward and shrinks away. Timeline
 * from the first tween: scale-up 0–0.5 s, rotate 0.3–0.7 s, move 1.2–2.1 s, shrink 1.8–2.1 s,
 * destroy at 2.1 s.
 */
using UnityEngine;
using System.Collections;

public class scr_timeoutPrompt : MonoBehaviour {
	public GameObject smokeParticles;

	private Transform transform;

	private void Start() {
		transform = GetComponent<Transform>();
		StartCoroutine( DoPrompt() );
	}

	private IEnumerator DoPrompt() {

		transform.localScale = Vector3.zero;
		transform.eulerAngles = new Vector3( 0, 0, -10.0f );
		iTween.Init( gameObject );
		yield return null;

		Instantiate(
			smokeParticles,
			new Vector3( 
				transform.position.x, 
				transform.position.y, 
				transform.position.z - 0.30f ), 
					Quaternion.identity );

		iTween.ScaleTo( 
			gameObject, iTween.Hash( 
				"scale", Vector3.one,
				"time", 0.5f,
				"easetype", iTween.EaseType.easeOutBack ) );

		yield return new WaitForSeconds( 0.3f );

		iTween.RotateTo( 
			gameObject, iTween.Hash( 
				"z", 0f,
				"time", 0.4f,
				"easetype", iTween.EaseType.easeInOutSine ) );

		yield return new WaitForSeconds( 0.9f );

		iTween.MoveBy( 
			gameObject, iTween.Hash( 
				"y", 0.15f,
				"time", 0.9f,
				"easetype", iTween.EaseType.easeInSine ) );

		yield return new WaitForSeconds( 0.6f );

		iTween.ScaleTo( 
			gameObject, iTween.Hash( 
				"scale", Vector3.zero,
				"time", 0.3f,
				"easetype", iTween.EaseType.easeInSine ) );

		yield return new WaitForSeconds( 0.3f );

		Destroy( gameObject );
	}
}
