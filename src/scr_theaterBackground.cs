using UnityEngine;
using UnityEngine.Networking;

// The backdrop at the back of the theater. The host spawns it for the phones; it shows one of its backgrounds.
public class scr_theaterBackground : NetworkBehaviour
{
	private static scr_theaterBackground instance = null;
	public static scr_theaterBackground Instance { get { return instance; } }

	public GameObject[] backgrounds = new GameObject[0];

	private int currentBackground;

	private void Awake()
	{
		instance = this;
	}

	private void OnDestroy()
	{
		if (instance == this)
			instance = null;
	}

	// the host's choice, which the phones take when the backdrop is spawned for them
	public void SetNetworkBackground(int index)
	{
		ChangeBackground(index);
	}

	public void ChangeBackground(int index)
	{
		currentBackground = index;

		for (int i = 0; i < backgrounds.Length; i++)
		{
			backgrounds[i].SetActive(i == index);
		}
	}

	public override bool OnSerialize(NetworkWriter writer, bool initialState)
	{
		writer.Write(currentBackground);
		return true;
	}

	public override void OnDeserialize(NetworkReader reader, bool initialState)
	{
		ChangeBackground(reader.ReadInt32());
	}
}
