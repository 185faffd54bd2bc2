/*
 * Draws a short-lived laser as two line renderers, one shifted toward the inside of the sorting
 * depth and one toward the outside. Start picks one random material for both lines, so
 * rayMaterials must not be empty. Activate lays both lines along the item's facing and plays the
 * sound. About 0.1 s later, Update collapses the lines to zero length.
 */
using UnityEngine;

public class scr_effectRayGun : scr_baseEffect
{
	public Material[] rayMaterials;
	public LineRenderer rayInside;
	public LineRenderer rayOutside;

	private bool isActive;
	private float lifeTime;
	private AudioSource source;

	// Use this for initialization
	void Start()
	{
		// The integer Range excludes its upper bound, so the index is always valid for a non-empty
		// array.
		int materialIndex = Random.Range(0, rayMaterials.Length);
		rayInside.material = rayMaterials[materialIndex];
		rayOutside.material = rayMaterials[materialIndex];
		source = GetComponent<AudioSource>();
	}

	public override void Activate(scr_puppetGroup owner, bool fromInventory)
	{
		base.Activate(owner, fromInventory);

		if (!isActive)
		{

			float offset = scr_sorting.Instance.GetNextSortingPosition();
			Vector3[] inside = new Vector3[2];
			Vector3[] outside = new Vector3[2];

			// Calculate end point
			Vector3 endPoint = Vector3.zero;
			Vector3 dir = transform.right.normalized;
			// Negating both x and y turns the direction by 180 degrees in the screen plane for a
			// mirrored owner.
			if (puppetOwner.transform.lossyScale.x < 0)
			{
				dir.x = -dir.x;
				dir.y = -dir.y;
			}

			// The ray is a fixed 1.3 units long and kept at the muzzle's depth before the offsets
			// are applied.
			endPoint = transform.position + (dir * 1.3f);
			endPoint.z = transform.position.z;

			inside[0] = transform.position;
			// The two lines sit at +offset and -offset in z around the muzzle depth.
			inside[0].z += offset;
			inside[1] = endPoint;
			inside[1].z += offset;
			

			outside[0] = transform.position;
			outside[0].z -= offset;
			outside[1] = endPoint;
			outside[1].z -= offset;
			

			rayInside.SetPositions(inside);
			rayOutside.SetPositions(outside);

			isActive = true;
			lifeTime = 0f;

			// Random pitch between 0.9 and 1.1 varies repeated shots.
			source.pitch = Random.Range(0.9f, 1.1f);
			source.Play();
		}
	}

	public override void Deactivate(bool fromInventory)
	{
		base.Deactivate(fromInventory);
	}

	void Update()
	{
		if (isActive)
		{
			lifeTime += Time.deltaTime;
			// Ray lifetime is fixed at 0.1 s. Activate is ignored until the rays are reset.
			if (lifeTime >= 0.1f)
			{
				isActive = false;
				ResetRays();
			}
		}
	}

	void ResetRays()
	{
		// Setting both ends to the origin gives zero-length lines, which hides the ray.
		Vector3[] zero = new Vector3[2];
		zero[0] = Vector3.zero;
		zero[1] = Vector3.zero;

		rayInside.SetPositions(zero);
		rayOutside.SetPositions(zero);
	}
}
