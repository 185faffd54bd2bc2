/*
 * Runs a script of typed commands against the game one line at a time. Run splits a line into a
 * command word and the rest, hands it to a helper that acts through UI events, the VR and Rewired
 * input layers or scene loading, and then, for most commands, advances one frame. Frame is the
 * single step of game time: it sleeps briefly while networking is up and re-points the chosen
 * controller at its target, so an aim stays in force across later frames. Find resolves the name
 * for every command that takes one, matching an object name, label text or puppet name.
 */
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// Typed commands: the input a person gives the game, one a line.
public static class Commands
{
    /// <summary>
    /// Set by Aim and read by Frame on every step; the aim is kept up only while both are non-null.
    /// </summary>
    static scr_controller aimingController;
    static GameObject aimTarget;

    public static void Run(string line)
    {
        string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Blank lines and lines starting with # do nothing, so a script can carry its own
        // comments.
        if (words.Length == 0 || words[0].StartsWith("#"))
        {
            return;
        }
        // The text after the command word keeps its inner spaces, so names such as "Start Game"
        // survive.
        string rest = line.Trim().Substring(words[0].Length).Trim();
        // Cases that end in return skip the closing Frame: wait and type step frames themselves,
        // and quit, show and unknown words advance no time.
        switch (words[0])
        {
            case "wait":
                // Invariant culture, so "0.5" parses the same under any locale.
                Wait(float.Parse(rest, CultureInfo.InvariantCulture));
                return;
            case "click":
                Click(rest);
                break;
            case "key":
                // Key names match KeyCode case-insensitively, so "key escape" gives
                // KeyCode.Escape.
                Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), rest, true));
                break;
            case "type":
                // the keyboard's ENTER, BACK or CANCEL key, else a key a letter
                string[] keys = rest == "ENTER" || rest == "BACK" || rest == "CANCEL" ? new[] { rest } : Array.ConvertAll(rest.ToCharArray(), c => c.ToString());
                foreach (string key in keys)
                {
                    Weelco.VRKeyboard.VRKeyboardBase.PressKey(key);
                    // Each key gets a frame of its own.
                    Frame();
                }
                return;
            case "press":
            case "hold":
            case "release":
                // The optional third word names the hand; without it the right hand is used.
                Button(words[0], words[1], words.Length > 2 ? words[2] : "right");
                break;
            case "aim":
                // The name is everything after the hand word, so "aim left Start Game" gives hand
                // "left" and name "Start Game".
                Aim(words[1], line.Trim().Substring(line.Trim().IndexOf(words[1]) + words[1].Length).Trim());
                break;
            case "choose":
                Choose(words[1], int.Parse(words[2]));
                break;
            case "headset":
                UnityEngine.XR.XRDevice.SetUserPresence(rest == "off" ? UnityEngine.XR.UserPresenceState.NotPresent : UnityEngine.XR.UserPresenceState.Present);
                break;
            case "focus":
                EngineLoop.ApplicationFocus(rest == "on");
                break;
            case "scene":
                SceneManager.LoadScene(rest);
                break;
            case "quit":
                Application.Quit();
                return;
            case "show":
                Show();
                return;
            default:
                Console.WriteLine("Unknown command: " + line);
                return;
        }
        Frame();
    }

    // Game time passes without real waiting; while the network is up each frame also lets a little
    // real time pass, so that the other program's messages arrive.
    static void Wait(float seconds)
    {
        // Sixty frames per game second, rounded: "wait 0.5" runs 30 frames and "wait 0.01" runs 1.
        // The loop stops early once a quit is requested.
        int frames = Mathf.RoundToInt(seconds * 60f);
        for (int i = 0; i < frames && !EngineLoop.quitRequested; i++)
        {
            Frame();
        }
    }

    public static void Frame()
    {
        // The network counts as up when a server runs, the network manager has a client, or a
        // discovery object exists.
        if (NetworkServer.active || (NetworkManager.singleton != null && NetworkManager.singleton.client != null) || UnityEngine.Object.FindObjectOfType<NetworkDiscovery>() != null)
        {
            System.Threading.Thread.Sleep(4);
        }
        // Re-aiming before the engine step lets the controller follow a moving target.
        if (aimingController != null && aimTarget != null)
        {
            AimAt(aimingController, aimTarget);
        }
        EngineLoop.Frame();
    }

    static GameObject Find(string name)
    {
        foreach (GameObject go in UnityEngine.Object.FindObjectsOfType<GameObject>())
        {
            SuperTextMesh label = go.GetComponent<SuperTextMesh>();
            // Only active objects match, and a SuperTextMesh label's text counts as a name, so
            // visible wording can be used.
            if ((go.name == name || label != null && label.text == name) && go.activeInHierarchy)
            {
                return go;
            }
        }
        // a puppet is named by its puppet data; the newest one of that name
        GameObject puppet = null;
        // Puppets are searched only when no object or label matched; a later match overwrites an
        // earlier one.
        foreach (scr_puppet p in UnityEngine.Object.FindObjectsOfType<scr_puppet>())
        {
            if (p.GetPuppetData() != null && p.GetPuppetData().puppetName == name)
            {
                puppet = p.gameObject;
            }
        }
        if (puppet != null)
        {
            return puppet;
        }
        Console.WriteLine("No active object named " + name);
        return null;
    }

    // A UI button is clicked; a button in the world (scr_button) is aimed at with the right hand and gripped.
    static void Click(string name)
    {
        GameObject go = Find(name);
        if (go == null)
        {
            return;
        }
        UnityEngine.UI.Button button = go.GetComponent<UnityEngine.UI.Button>();
        if (button != null)
        {
            button.OnPointerClick(new PointerEventData());
            return;
        }
        Aim("right", name);
        // This frame lets Frame apply the aim before the trigger is pressed.
        Frame();
        OVRInput.PressButton(OVRInput.Button.PrimaryIndexTrigger, OVRInput.Controller.RTouch);
    }

    static void Button(string how, string button, string hand)
    {
        OVRInput.Controller controller = hand == "left" ? OVRInput.Controller.LTouch : OVRInput.Controller.RTouch;
        OVRInput.Button ovrButton;
        if (button == "trigger")
        {
            button = "PrimaryIndexTrigger";
        }
        // A name that is no OVRInput button is used as a Rewired action of player 0 with the hand
        // appended, so "grab left" becomes "grabLeft".
        if (Enum.TryParse(button, true, out ovrButton))
        {
            // A press is a single press; hold sets the button down and release sets it up, and the
            // button stays that way until changed.
            if (how == "press")
                OVRInput.PressButton(ovrButton, controller);
            else
                OVRInput.SetButton(ovrButton, controller, how == "hold");
            return;
        }
        string action = button + (hand == "left" ? "Left" : "Right");
        Rewired.Player player = Rewired.ReInput.players.GetPlayer(0);
        if (how == "press")
            player.PressButton(action);
        else
            player.SetButton(action, how == "hold");
    }

    // A dropdown's option is chosen by its index, as a pick from the dropdown's list.
    static void Choose(string name, int index)
    {
        GameObject go = Find(name);
        if (go != null)
        {
            go.GetComponent<Dropdown>().value = index;
        }
    }

    // The hand's controller turns to point at the object, and keeps pointing at it as it moves.
    static void Aim(string hand, string name)
    {
        // A name that is not found leaves aimTarget null, which stops the aiming in Frame.
        aimTarget = Find(name);
        aimingController = null;
        foreach (scr_controller controller in UnityEngine.Object.FindObjectsOfType<scr_controller>())
        {
            // Any hand word but "left" picks a right controller; when several controllers match,
            // the last one wins.
            if ((controller.handIndex == Hand.LEFT) == (hand == "left"))
            {
                aimingController = controller;
            }
        }
    }

    static void AimAt(scr_controller controller, GameObject target)
    {
        Collider collider = target.GetComponentInChildren<Collider>();
        // The aim goes to the collider's bounds centre when there is a collider, else to the
        // object's origin.
        Vector3 point = collider != null ? collider.bounds.center : target.transform.position;
        Transform aim = controller.aimPoint;
        aim.rotation = Quaternion.LookRotation(point - aim.position);
    }

    static void Show()
    {
        foreach (GameObject go in UnityEngine.Object.FindObjectsOfType<GameObject>())
        {
            Text text = go.GetComponent<Text>();
            SuperTextMesh label = go.GetComponent<SuperTextMesh>();
            // Lists every object by name, adding its Text or label text when it has one.
            Console.WriteLine("  " + go.name + (text != null ? ": " + text.text : label != null ? ": " + label.text : ""));
        }
    }
}
