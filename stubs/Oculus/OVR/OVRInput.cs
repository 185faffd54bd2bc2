// Stand-in for Oculus Integration's OVRInput: controller buttons read the state that typed commands set; state is per frame, "down" and "up" compare this frame with the last.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class OVRInput
{
	[Flags]
	public enum Button
	{
		None = 0,
		Two = 0x00000002,
		Back = 0x00200000,
		PrimaryIndexTrigger = 0x00002000,
		PrimaryThumbstickUp = 0x00000010,
		PrimaryThumbstickDown = 0x00000020,
		PrimaryThumbstickLeft = 0x00000040,
		PrimaryThumbstickRight = 0x00000080,
		Any = ~None
	}

	[Flags]
	public enum Controller
	{
		None = 0,
		LTouch = 0x00000001,
		RTouch = 0x00000002,
		LTrackedRemote = 0x01000000,
		RTrackedRemote = 0x02000000,
		All = ~None
	}

	static readonly Controller[] devices = { Controller.LTouch, Controller.RTouch, Controller.LTrackedRemote, Controller.RTrackedRemote };

	// per device: buttons the typed commands hold, buttons pressed for the next frame only, this and last frame's buttons
	static readonly Dictionary<Controller, Button> held = new Dictionary<Controller, Button>();
	static readonly Dictionary<Controller, Button> pulse = new Dictionary<Controller, Button>();
	static Dictionary<Controller, Button> current = new Dictionary<Controller, Button>();
	static Dictionary<Controller, Button> previous = new Dictionary<Controller, Button>();
	// the headset's two Touch controllers are there; an Oculus Go remote is not
	static readonly Controller connected = Controller.LTouch | Controller.RTouch;

	static OVRInput()
	{
		EngineLoop.onFrameStart += NextFrame;
	}

	static void NextFrame()
	{
		previous = current;
		current = new Dictionary<Controller, Button>();
		foreach (Controller c in devices)
			current[c] = State(held, c) | State(pulse, c);
		pulse.Clear();
	}

	static Button State(Dictionary<Controller, Button> frame, Controller c)
	{
		Button b;
		return frame.TryGetValue(c, out b) ? b : Button.None;
	}

	// There is no device to shake.
	public static void SetControllerVibration(float frequency, float amplitude, Controller controllerMask)
	{
	}

	public static bool Get(Button virtualMask, Controller controllerMask)
	{
		foreach (Controller c in devices)
			if ((c & controllerMask) != 0 && (State(current, c) & virtualMask) != 0)
				return true;
		return false;
	}

	public static bool GetDown(Button virtualMask, Controller controllerMask)
	{
		foreach (Controller c in devices)
			if ((c & controllerMask) != 0 && (State(current, c) & ~State(previous, c) & virtualMask) != 0)
				return true;
		return false;
	}

	public static bool GetUp(Button virtualMask, Controller controllerMask)
	{
		foreach (Controller c in devices)
			if ((c & controllerMask) != 0 && (~State(current, c) & State(previous, c) & virtualMask) != 0)
				return true;
		return false;
	}

	public static bool IsControllerConnected(Controller controller)
	{
		return (connected & controller) == controller && controller != Controller.None;
	}

	// Stand-in only: hold or release a button on a controller from the next frame on.
	public static void SetButton(Button button, Controller controller, bool isHeld)
	{
		foreach (Controller c in devices)
		{
			if ((c & controller) == 0)
				continue;
			Button b = State(held, c);
			held[c] = isHeld ? (b | button) : (b & ~button);
		}
	}

	// Stand-in only: press a button on a controller for the next frame only (down that frame, up the one after).
	public static void PressButton(Button button, Controller controller)
	{
		foreach (Controller c in devices)
			if ((c & controller) != 0)
				pulse[c] = State(pulse, c) | button;
	}
}
