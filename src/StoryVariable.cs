using UnityEngine;

// A variable of a story that a scene region stands for.
[System.Serializable]
public class StoryVariable
{
	/// <summary>
	/// Stays -1 unless set in the inspector, since nothing here sets it.
	/// </summary>
	[SerializeField]
	private int ID = -1;

	public string variableName;

	public int GetID()
	{
		return ID;
	}
}
