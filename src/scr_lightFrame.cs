using System.Collections;
using UnityEngine;

// The light bulbs round the stage: off, lighting up as the acting time passes, or blinking when time is out or a point is won.
public class scr_lightFrame : MonoBehaviour
{
	public enum State { OFF, TIMER, TIME_OUT, GOT_POINT }

	public Mesh bulbLit;
	public Mesh bulbUnlit;
	public MeshFilter[] lights = new MeshFilter[0];

	State state = State.OFF;

	public void SetState(State theState)
	{
		state = theState;
		StopAllCoroutines();

		switch(state)
		{
			case State.OFF:
			case State.TIMER:
				SetTime(0f);
				break;
			case State.TIME_OUT:
				StartCoroutine(DoBlink(false));
				break;
			case State.GOT_POINT:
				StartCoroutine(DoBlink(true));
				break;
		}
	}

	// timePassed: the share of the acting time that has passed, 0 to 1.
	public void SetTime(float timePassed)
	{
		if(state != State.TIMER && state != State.OFF)
			return;

		int lit = state == State.TIMER ? Mathf.RoundToInt(Mathf.Clamp01(timePassed) * lights.Length) : 0;
		for(int i = 0; i < lights.Length; i++)
		{
			lights[i].sharedMesh = i < lit ? bulbLit : bulbUnlit;
		}
	}

	// all bulbs together, or every other bulb in turn
	IEnumerator DoBlink(bool alternate)
	{
		WaitForSeconds wait = new WaitForSeconds(0.2f);
		bool on = true;

		while(true)
		{
			for(int i = 0; i < lights.Length; i++)
			{
				bool lit = alternate ? (i % 2 == 0) == on : on;
				lights[i].sharedMesh = lit ? bulbLit : bulbUnlit;
			}
			on = !on;
			yield return wait;
		}
	}
}
