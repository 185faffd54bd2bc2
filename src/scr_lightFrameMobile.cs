/*
 * Uses groups of bulb meshes as a progress bar and plays two flashing animations on them.
 * UpdateLights turns a fraction into a count of lit groups and swaps lit or unlit meshes only on
 * the groups between the old and the new count. The point and time-out coroutines flash the groups
 * and then call ResetLights. isAnimating makes each one block both from starting again until it
 * ends.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class scr_lightFrameMobile : MonoBehaviour 
{
	[Serializable]
	public struct LightGroup
	{
		public MeshFilter[] lights;
	}

	public Mesh bulbLit;
	public Mesh bulbUnlit;

	[Header("Lights")]
	public List<LightGroup> lightGroups;

	int currentPercentage = 0;
	int lightUpdatePercentage = 0;

	int previousLight = 0;

	bool isAnimating = false;

	void Start()
	{
		// Integer share of 100 per group. With 3 groups it is 33, so a fraction of 0.66 gives 66 /
		// 33 = 2 lit groups, and 1.0 gives 100 / 33 = 3.
		lightUpdatePercentage =  100 / lightGroups.Count;
	}

	public void UpdateLights(float percentage)
	{
		currentPercentage = (int)(percentage * 100);
		currentPercentage = Mathf.Clamp(currentPercentage, 0, 100);

		// The Min keeps the count within the list when rounding down the share overshoots. With 6
		// groups the share is 16, and 100 / 16 gives 6.
		int lightToBeOn = Mathf.Min(currentPercentage  / lightUpdatePercentage, lightGroups.Count);

		// Only groups between the previous and the new count change, counting up when lighting and
		// down when unlighting.
		if(previousLight != lightToBeOn)
		{
			if(lightToBeOn > previousLight)
			{
				for(int i = previousLight; i < lightToBeOn; i++)
				{
					for(int j = 0; j < lightGroups[i].lights.Length; j++)
					{
						lightGroups[i].lights[j].sharedMesh = bulbLit;
					}
				}
			}
			else if(lightToBeOn < previousLight)
			{
				for(int i = previousLight - 1; i >= lightToBeOn; i--)
				{
					for(int j = 0; j < lightGroups[i].lights.Length; j++)
					{
						lightGroups[i].lights[j].sharedMesh = bulbUnlit;
					}
				}
			}
		}

		previousLight = lightToBeOn;
	}

	public void ResetLights()
	{
		currentPercentage = 0;
		// Clearing previousLight lets the next UpdateLights relight from group 0 after every group
		// was set unlit.
		previousLight = 0;

		for(int i = 0; i < lightGroups.Count; i++)
		{
			for(int j = 0; j < lightGroups[i].lights.Length; j++)
			{
				lightGroups[i].lights[j].sharedMesh = bulbUnlit;
			}
		}
	}

	public void TimeOutAnimation()
	{
		if(isAnimating)
		{
			return;
		}

		StartCoroutine(DoTimeOutAnimation());
	}

	public void GetPointAnimation()
	{
		if(isAnimating)
		{
			return;
		}

		StartCoroutine(DoGetPointAnimation());
	}

	IEnumerator DoGetPointAnimation()
	{
		isAnimating = true;

		var wait = new WaitForSeconds(0.3f);

		yield return wait;

		// Ten cycles swap even and odd groups with 0.3 s per phase, so after the first 0.3 s wait
		// the animation runs about 6.3 s in all.
		for(int i = 0; i < 10; i++ )
		{
			for(int j = 0; j < lightGroups.Count; j++)
			{
				if(j % 2 == 0)
				{
					for(int k = 0; k < lightGroups[j].lights.Length; k++)
					{
						lightGroups[j].lights[k].sharedMesh = bulbUnlit;
					}
				}
				else
				{
					for(int k = 0; k < lightGroups[j].lights.Length; k++)
					{
						lightGroups[j].lights[k].sharedMesh = bulbLit;
					}
				}
			}

			yield return wait;

			for(int j = 0; j < lightGroups.Count; j++)
			{
				if(j % 2 == 0)
				{
					for(int k = 0; k < lightGroups[j].lights.Length; k++)
					{
						lightGroups[j].lights[k].sharedMesh = bulbLit;
					}
				}
				else
				{
					for(int k = 0; k < lightGroups[j].lights.Length; k++)
					{
						lightGroups[j].lights[k].sharedMesh = bulbUnlit;
					}
				}
			}

			yield return wait;
		}

		// The flag is cleared before the reset, and the lights end fully unlit whatever the
		// progress was before.
		isAnimating = false;
		
		ResetLights();
	}

	IEnumerator DoTimeOutAnimation()
	{
		isAnimating = true;

		var waitOn = new WaitForSeconds(0.2f);
		var waitOff = new WaitForSeconds(0.1f);

		yield return waitOn;

		// Thirteen cycles of 0.1 s all off and 0.2 s all on, after a first 0.2 s wait, last about
		// 4.1 s.
		for(int i = 0; i < 13; i++ )
		{
			for(int j = 0; j < lightGroups.Count; j++)
			{
				for(int k = 0; k < lightGroups[j].lights.Length; k++)
				{
					lightGroups[j].lights[k].sharedMesh = bulbUnlit;
				}
			}

			yield return waitOff;

			for(int j = 0; j < lightGroups.Count; j++)
			{
				for(int k = 0; k < lightGroups[j].lights.Length; k++)
				{
					lightGroups[j].lights[k].sharedMesh = bulbLit;
				}
			}

			yield return waitOn;
		}

		isAnimating = false;
		
		ResetLights();
	}
}
