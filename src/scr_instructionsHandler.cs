using UnityEngine;

//Puts up an instruction panel (Resources/Instructions/<id>) at a place in the world. The panel goes when it has been hidden.
public static class scr_instructionsHandler
{
	public static scr_instructionPanel ShowInstruction(InstructionID id, Vector3 position, Vector3 euler = default(Vector3), float delay = 0f)
	{
		scr_instructionPanel prefab = Resources.Load<scr_instructionPanel>("Instructions/" + id.ToString());

		scr_instructionPanel panel = Object.Instantiate(prefab);
		panel.SetUp(id, OnInstructionHidden);

		if (delay > 0f)
			panel.ShowDelayed(delay);
		else
			panel.Show();

		panel.SetLocation(position, euler);

		return panel;
	}

	static void OnInstructionHidden(scr_instructionPanel panel)
	{
		Object.Destroy(panel.gameObject);
	}
}
