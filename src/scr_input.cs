/*
 * Wraps controller input behind static queries keyed by a Hand flag value, reading named actions
 * from Rewired player 0 and touch-controller buttons from OVRInput. Every query first asks the
 * Oculus handler singleton whether the game is paused and, if so, reports no input. Named actions
 * are built by appending Left or Right to a base name, so both variants have to exist in the
 * Rewired setup. Action, scale and thumbstick queries return from the LEFT branch, so with both
 * bits set only the left hand is read. Get, GetDown, the use query and the brush query accept
 * either hand.
 */
using UnityEngine;
using Rewired;

public static class scr_input
{
    static Player player = null;
    /// <summary>
    /// Looked up on first access and cached for later queries; if GetPlayer gives null, the lookup
    /// is retried on the next access.
    /// </summary>
    static Player Player
    {
        get
        {
            if (player == null)
            {
                player = ReInput.players.GetPlayer(0);
            }

            return player;
        }
    }

    private const float GO_DEAD_ZONE_MAIN = 0.3f;
    private const float GO_DEAD_ZONE_SUB = 0.4f;

    static bool DoPauseCheck()
    {
        // Every input query routes through this, so pausing the Oculus handler silences all of
        // them at once.
        return scr_oculusHandler.Instance.IsPaused();
    }

    public static bool GetAnyButtonDown()
    {
        if (DoPauseCheck())
            return false;

        return OVRInput.GetDown(OVRInput.Button.Any, OVRInput.Controller.All);
    }

    /// <summary>
    /// Example: Get("Use", h) with both bits set reads UseLeft and UseRight and is true if either
    /// is held; with neither bit set it is false.
    /// </summary>
    public static bool Get(string action, Hand h)
    {
        if (DoPauseCheck())
            return false;

        bool pressed = false;

        if ((h & Hand.LEFT) == Hand.LEFT)
        {
            if (Player.GetButton(action + "Left"))
                pressed = true;
        }

        if ((h & Hand.RIGHT) == Hand.RIGHT)
        {
            if (Player.GetButton(action + "Right"))
                pressed = true;
        }

        return pressed;
    }
    /// <summary>
    /// Same combining rule as Get, but true only in the frame a button went down.
    /// </summary>
    public static bool GetDown(string action, Hand h)
    {
        if (DoPauseCheck())
            return false;

        bool pressed = false;

        if ((h & Hand.LEFT) == Hand.LEFT)
        {
            if (Player.GetButtonDown(action + "Left"))
                pressed = true;
        }

        if ((h & Hand.RIGHT) == Hand.RIGHT)
        {
            if (Player.GetButtonDown(action + "Right"))
                pressed = true;
        }

        return pressed;
    }
    #region Action Button
    public static bool GetActionButton(Hand h)
    {
        if (DoPauseCheck())
            return false;

        // When both bits are set only the left index trigger is read, because this branch always
        // returns.
        if ((h & Hand.LEFT) == Hand.LEFT)
        {
            if (Application.isEditor)
                return OVRInput.Get(OVRInput.Button.PrimaryIndexTrigger, OVRInput.Controller.LTouch);

            return OVRInput.Get(OVRInput.Button.PrimaryIndexTrigger, OVRInput.Controller.LTouch);
        }
        if ((h & Hand.RIGHT) == Hand.RIGHT)
        {
            if (Application.isEditor)
                return OVRInput.Get(OVRInput.Button.PrimaryIndexTrigger, OVRInput.Controller.RTouch);

            return OVRInput.Get(OVRInput.Button.PrimaryIndexTrigger, OVRInput.Controller.RTouch);
        }

        return false;
    }
    public static bool GetActionButtonDown(Hand h)
    {
        if (DoPauseCheck())
            return false;

        if ((h & Hand.LEFT) == Hand.LEFT)
        {
            if (Application.isEditor)
                return OVRInput.GetDown(OVRInput.Button.PrimaryIndexTrigger, OVRInput.Controller.LTouch);

            return OVRInput.GetDown(OVRInput.Button.PrimaryIndexTrigger, OVRInput.Controller.LTouch);
        }
        if ((h & Hand.RIGHT) == Hand.RIGHT)
        {
            if (Application.isEditor)
                return OVRInput.GetDown(OVRInput.Button.PrimaryIndexTrigger, OVRInput.Controller.RTouch);

            return OVRInput.GetDown(OVRInput.Button.PrimaryIndexTrigger, OVRInput.Controller.RTouch);
        }

        return false;
    }
    public static bool GetActionButtonUp(Hand h)
    {
        if (DoPauseCheck())
            return false;

        if ((h & Hand.LEFT) == Hand.LEFT)
        {
            // A disconnected controller reports no release, and OVRInput is not queried for it.
            if (OVRInput.IsControllerConnected(OVRInput.Controller.LTouch) == false)
                return false;

            if (Application.isEditor)
                return OVRInput.GetUp(OVRInput.Button.PrimaryIndexTrigger, OVRInput.Controller.LTouch);

            return OVRInput.GetUp(OVRInput.Button.PrimaryIndexTrigger, OVRInput.Controller.LTouch);
        }
        if ((h & Hand.RIGHT) == Hand.RIGHT)
        {
            if (OVRInput.IsControllerConnected(OVRInput.Controller.RTouch) == false)
                return false;

            if (Application.isEditor)
                return OVRInput.GetUp(OVRInput.Button.PrimaryIndexTrigger, OVRInput.Controller.RTouch);

            return OVRInput.GetUp(OVRInput.Button.PrimaryIndexTrigger, OVRInput.Controller.RTouch);
        }

        return false;
    }
    #endregion
    #region Scale Up
    /// <summary>
    /// Thumbstick up maps to scale up here and thumbstick down to scale down below. The Down
    /// variants fire once per push, and the plain ones report every frame the stick is held.
    /// </summary>
    public static bool GetScaleUpButtonDown(Hand h)
    {
        if (DoPauseCheck())
            return false;

        if ((h & Hand.LEFT) == Hand.LEFT)
        {
            if (Application.isEditor)
                return OVRInput.GetDown(OVRInput.Button.PrimaryThumbstickUp, OVRInput.Controller.LTouch);

            return OVRInput.GetDown(OVRInput.Button.PrimaryThumbstickUp, OVRInput.Controller.LTouch);
        }
        if ((h & Hand.RIGHT) == Hand.RIGHT)
        {
            if (Application.isEditor)
                return OVRInput.GetDown(OVRInput.Button.PrimaryThumbstickUp, OVRInput.Controller.RTouch);

            return OVRInput.GetDown(OVRInput.Button.PrimaryThumbstickUp, OVRInput.Controller.RTouch);
        }

        return false;
    }

    public static bool GetScaleUpButton(Hand h)
    {
        if (DoPauseCheck())
            return false;

        if ((h & Hand.LEFT) == Hand.LEFT)
        {
            if (Application.isEditor)
                return OVRInput.Get(OVRInput.Button.PrimaryThumbstickUp, OVRInput.Controller.LTouch);

            return OVRInput.Get(OVRInput.Button.PrimaryThumbstickUp, OVRInput.Controller.LTouch);
        }
        if ((h & Hand.RIGHT) == Hand.RIGHT)
        {
            if (Application.isEditor)
                return OVRInput.Get(OVRInput.Button.PrimaryThumbstickUp, OVRInput.Controller.RTouch);

            return OVRInput.Get(OVRInput.Button.PrimaryThumbstickUp, OVRInput.Controller.RTouch);
        }

        return false;
    }
    #endregion
    #region Scale Down
    public static bool GetScaleDownButtonDown(Hand h)
    {
        if (DoPauseCheck())
            return false;

        if ((h & Hand.LEFT) == Hand.LEFT)
        {
            if (Application.isEditor)
                return OVRInput.GetDown(OVRInput.Button.PrimaryThumbstickDown, OVRInput.Controller.LTouch);

            return OVRInput.GetDown(OVRInput.Button.PrimaryThumbstickDown, OVRInput.Controller.LTouch);
        }
        if ((h & Hand.RIGHT) == Hand.RIGHT)
        {
            if (Application.isEditor)
                return OVRInput.GetDown(OVRInput.Button.PrimaryThumbstickDown, OVRInput.Controller.RTouch);

            return OVRInput.GetDown(OVRInput.Button.PrimaryThumbstickDown, OVRInput.Controller.RTouch);
        }

        return false;
    }

    public static bool GetScaleDownButton(Hand h)
    {
        if (DoPauseCheck())
            return false;

        if ((h & Hand.LEFT) == Hand.LEFT)
        {
            if (Application.isEditor)
                return OVRInput.Get(OVRInput.Button.PrimaryThumbstickDown, OVRInput.Controller.LTouch);

            return OVRInput.Get(OVRInput.Button.PrimaryThumbstickDown, OVRInput.Controller.LTouch);
        }
        if ((h & Hand.RIGHT) == Hand.RIGHT)
        {
            if (Application.isEditor)
                return OVRInput.Get(OVRInput.Button.PrimaryThumbstickDown, OVRInput.Controller.RTouch);

            return OVRInput.Get(OVRInput.Button.PrimaryThumbstickDown, OVRInput.Controller.RTouch);
        }

        return false;
    }
    #endregion
    #region Use Button
    public static bool GetUseButtonDown(Hand h)
    {
        if (DoPauseCheck())
            return false;

        // Both hands are checked: left is tried first, and right still gets a chance when left is
        // not pressed.
        if ((h & Hand.LEFT) == Hand.LEFT && Player.GetButtonDown("UseLeft"))
            return true;

        if ((h & Hand.RIGHT) == Hand.RIGHT && Player.GetButtonDown("UseRight"))
            return true;

        return false;
    }
    #endregion
    #region Brush Button
    public static bool GetBrushButtonDown(Hand h)
    {
        if (DoPauseCheck())
            return false;

        AudioSource u = scr_soundhandlerMP.Instance.sndBrush;

        // Face button Two on each touch controller; either hand may trigger it when both bits are
        // set.
        if ((h & Hand.LEFT) == Hand.LEFT && OVRInput.GetDown(OVRInput.Button.Two, OVRInput.Controller.LTouch))
            return true;

        if ((h & Hand.RIGHT) == Hand.RIGHT && OVRInput.GetDown(OVRInput.Button.Two, OVRInput.Controller.RTouch))
            return true;

        return false;
    }
    #endregion
    #region Flip Button
    public static bool GetFlipButtonDown(Hand h)
    {
        if (DoPauseCheck())
            return false;

        if ((h & Hand.LEFT) == Hand.LEFT)
        {
            // In the editor, the Rewired FlipLeft action counts in either direction, and a miss
            // falls through to the right hand. On device, the left stick flicked left or right
            // decides the result alone, and the right hand is not checked.
            if (Application.isEditor)
            {
                if (Player.GetButtonDown("FlipLeft") || Player.GetNegativeButtonDown("FlipLeft"))
                    return true;
            }
            else
            {
                return OVRInput.GetDown(OVRInput.Button.PrimaryThumbstickLeft, OVRInput.Controller.LTouch) || OVRInput.GetDown(OVRInput.Button.PrimaryThumbstickRight, OVRInput.Controller.LTouch);
            }
        }
        if ((h & Hand.RIGHT) == Hand.RIGHT)
        {
            if (Application.isEditor)
            {
                if (Player.GetButtonDown("FlipRight") || Player.GetNegativeButtonDown("FlipRight"))
                    return true;
            }
            else
            {
                return OVRInput.GetDown(OVRInput.Button.PrimaryThumbstickLeft, OVRInput.Controller.RTouch) || OVRInput.GetDown(OVRInput.Button.PrimaryThumbstickRight, OVRInput.Controller.RTouch);
            }
        }

        return false;
    }
    #endregion
    #region Thumbstick
    public static Vector2 GetThumbstick(Hand h)
    {
        if (DoPauseCheck())
            return Vector2.zero;


        // GetAxis2D pairs the X and Y stick actions into one vector. Left takes priority when both
        // bits are set, and zero comes back while paused or when no hand bit is set.
        if ((h & Hand.LEFT) == Hand.LEFT)
            return Player.GetAxis2D("StickXLeft", "StickYLeft");

        if ((h & Hand.RIGHT) == Hand.RIGHT)
            return Player.GetAxis2D("StickXRight", "StickYRight");

        return Vector2.zero;
    }
    #endregion
    #region Misc
    public static void Recenter()
    {
        // Has no pause check, so recentering works while paused; it resets the tracked pose
        // through the OVR display.
        OVRManager.display.RecenterPose();
    }
    #endregion
}
