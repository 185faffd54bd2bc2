/*
 * Records gameplay as a list of scenes, each a list of per-frame snapshots. While recording is on,
 * callers push encoded object transforms through RecordObject and encoded events through the
 * RecordAction and RecordCreate methods, and these are buffered in two per-frame lists. LateUpdate
 * packs the buffers into one FrameData together with the frame's deltaTime, appends it to the
 * scene in progress and empties the buffers. FinishedRecordingScene copies the scene in progress
 * into the list of finished scenes, which the getters hand out as arrays. StartRecording must run
 * before anything is recorded because it creates the buffers, and Start must have run because it
 * creates the scene list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class scr_recorder : MonoBehaviour
{
    /// <summary>
    /// Raised only when isRecording actually changes, carrying the new value; a repeated start or
    /// stop call does not raise it.
    /// </summary>
    public event Action<bool> onRecordingChanged;

    /// <summary>
    /// Finished scenes in the order they were completed. Each inner list is a copy made by
    /// FinishedRecordingScene, so later clearing of the scene in progress does not touch it.
    /// </summary>
    private List<List<FrameData>> scenes;

    /// <summary>
    /// Current scene data.
    /// </summary>
    private List<FrameData> currentScenes;

    /// <summary>
    /// Per-frame buffers that the Record methods fill and CompressFrameData empties on each
    /// LateUpdate; both stay null until the first StartRecording.
    /// </summary>
    private List<GameObjectDataBytes> frameChanges;
    private List<ActionDataBytes> frameActions;

    private bool isRecording;

    [Serializable]
    public struct MetaData
    {
        public int gameVersion;
        public int maskID;
        public int storyID;
        public string playerName;
        public string playName;
    }

    [Serializable]
    public struct FrameData
    {
        /// <summary>
        /// Time.deltaTime of the frame this entry was captured in, so the spacing between recorded
        /// frames is kept.
        /// </summary>
        public float deltaTime;

        public GameObjectDataBytes[] changes;
        public ActionDataBytes[] actions;
    }

    [Serializable]
    public struct GameObjectDataBytes
    {
        /// <summary>
        /// One RecordObject payload: a 2-byte id followed by flag-prefixed position, rotation and
        /// scale components.
        /// </summary>
        public byte[] data;
    }

    [Serializable]
    public struct ActionDataBytes
    {
        /// <summary>
        /// The ActionType value cast to ushort.
        /// </summary>
        public ushort actionID;
        /// <summary>
        /// The layout depends on which Record method produced the entry, and no length or argument
        /// count is stored inside it.
        /// </summary>
        public byte[] data;
    }

    #region Values

    public enum BodyType : int
    {
        NONE
        , MASK
        , BODY
        , HAND_LEFT
        , HAND_RIGHT
        , EXTENSION_LEFT
        , EXTENSION_RIGHT
    }

    /// <summary>
    /// Values count up from 1 in declaration order, so CREATE_OBJECT is 1 and PROGRESS_SUBTITLES is
    /// 6.
    /// </summary>
    public enum ActionType : int
    {
        CREATE_OBJECT = 1
        , CREATE_PUPPET
        , DESTROY_OBJECT
        , PARENT_PUPPET
        , SET_SUBTITLES
        , PROGRESS_SUBTITLES

        , UNKNOWN = -1
    }

    #endregion

    #region Unity Functions

    void Start()
    {
        scenes = new List<List<FrameData>>();
    }

    void Update()
    {

    }

    void LateUpdate()
    {
        if (!isRecording)
        {
            return;
        }

        // Unity runs LateUpdate after every Update, so Record calls made during this frame's
        // Update end up in this frame's entry.
        CompressFrameData();
    }

    #endregion

    #region Data Handling

    private void CompressFrameData()
    {
        // Time has passed since last frame
        float delta = Time.deltaTime;
        // An entry is added even when both buffers are empty, so the scene keeps one entry per
        // recorded frame and the summed deltaTime values match the elapsed time.
        FrameData frame = new FrameData();
        frame.deltaTime = delta;

        // The buffers are copied into fresh arrays because the same lists are cleared and reused
        // for the next frame.
        frame.changes = new GameObjectDataBytes[frameChanges.Count];
        for (int Ax = 0; Ax < frameChanges.Count; Ax++)
        {
            frame.changes[Ax] = frameChanges[Ax];
        }
        frame.actions = new ActionDataBytes[frameActions.Count];
        for (int Ax = 0; Ax < frameActions.Count; Ax++)
        {
            frame.actions[Ax] = frameActions[Ax];
        }

        frameChanges.Clear();
        frameActions.Clear();

        currentScenes.Add(frame);
    }

    #endregion

    #region Recording

    /// <summary>
    /// Record a single object's changes.
    /// </summary>
    /// <param name="id"></param>
    /// <param name="pos"></param>
    /// <param name="rot"></param>
    /// <param name="scl"></param>
    public void RecordObject(int id,Vector3 pos, Vector3 rot, Vector3 scl)
    {
        if(!isRecording)
        {
            return;
        }

        // Each component starts as an empty array and is encoded only when it is non-zero, so a
        // zero component costs just its flag byte.
        byte[] posX = new byte[0];
        byte[] posY = new byte[0];
        byte[] posZ = new byte[0];

        byte[] rotX = new byte[0];
        byte[] rotY = new byte[0];
        byte[] rotZ = new byte[0];

        byte[] sclX = new byte[0];
        byte[] sclY = new byte[0];
        byte[] sclZ = new byte[0];

        // Only the low 16 bits of id survive the cast; for example 70000 is stored as 4464.
        byte[] key = BitConverter.GetBytes((ushort)id);

        // The comparison also treats -0f as zero, so it is left out as well.
        bool b1 = pos.x != 0;
        if (b1)
        {
            posX = BitConverter.GetBytes(pos.x);
        }
        bool b2 = pos.y != 0;
        if (b2)
        {
            posY = BitConverter.GetBytes(pos.y);
        }
        bool b3 = pos.z != 0;
        if (b3)
        {
            posZ = BitConverter.GetBytes(pos.z);
        }

        bool r1 = rot.x != 0;
        if (r1)
        {
            rotX = BitConverter.GetBytes(rot.x);
        }
        bool r2 = rot.y != 0;
        if (r2)
        {
            rotY = BitConverter.GetBytes(rot.y);
        }
        bool r3 = rot.z != 0;
        if (r3)
        {
            rotZ = BitConverter.GetBytes(rot.z);
        }

        bool s1 = scl.x != 0;
        if (s1)
        {
            sclX = BitConverter.GetBytes(scl.x);
        }
        bool s2 = scl.y != 0;
        if (s2)
        {
            sclY = BitConverter.GetBytes(scl.y);
        }
        bool s3 = scl.z != 0;
        if (s3)
        {
            sclZ = BitConverter.GetBytes(scl.z);
        }

        byte[] data = null;

        // Layout: the 2-byte key, then for position x, y, z, rotation x, y, z and scale x, y, z in
        // that order a one-byte flag, followed by a 4-byte float only when the flag is set.
        // Example: pos (1,0,0), rot (0,0,0), scl (1,1,1) gives 2 + 9 flags + 4 floats × 4 = 27
        // bytes. The size ranges from 11 to 47 bytes.
        using (MemoryStream stream = new MemoryStream())
        {
            stream.Write(key, 0, key.Length);

            // GetBytes on a bool yields exactly one byte, which is written as the presence flag.
            stream.Write(BitConverter.GetBytes(b1), 0, 1);
            if (b1)
            {
                stream.Write(posX, 0, posX.Length);
            }
            stream.Write(BitConverter.GetBytes(b2), 0, 1);
            if (b2)
            {
                stream.Write(posY, 0, posY.Length);
            }
            stream.Write(BitConverter.GetBytes(b3), 0, 1);
            if (b3)
            {
                stream.Write(posZ, 0, posZ.Length);
            }

            stream.Write(BitConverter.GetBytes(r1), 0, 1);
            if (r1)
            {
                stream.Write(rotX, 0, rotX.Length);
            }
            stream.Write(BitConverter.GetBytes(r2), 0, 1);
            if (r2)
            {
                stream.Write(rotY, 0, rotY.Length);
            }
            stream.Write(BitConverter.GetBytes(r3), 0, 1);
            if (r3)
            {
                stream.Write(rotZ, 0, rotZ.Length);
            }

            stream.Write(BitConverter.GetBytes(s1), 0, 1);
            if (s1)
            {
                stream.Write(sclX, 0, sclX.Length);
            }
            stream.Write(BitConverter.GetBytes(s2), 0, 1);
            if (s2)
            {
                stream.Write(sclY, 0, sclY.Length);
            }
            stream.Write(BitConverter.GetBytes(s3), 0, 1);
            if (s3)
            {
                stream.Write(sclZ, 0, sclZ.Length);
            }

            data = stream.ToArray();
        }

        GameObjectDataBytes d = new GameObjectDataBytes();
        d.data = data;

        frameChanges.Add(d);
    }

    /// <summary>
    /// Stores a copy of arguments, because ToArray returns a new array, so later changes by the
    /// caller do not alter the recording; null becomes an empty payload.
    /// </summary>
    public void RecordAction(ActionType action,byte[] arguments)
    {
        if (!isRecording)
        {
            return;
        }

        byte[] data = null;
        if(arguments != null)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                // Arg
                stream.Write(arguments, 0, arguments.Length);

                data = stream.ToArray();
            }
        }
        else
        {
            data = new byte[0];
        }

        ActionDataBytes actionData = new ActionDataBytes();
        // UNKNOWN (-1) becomes 65535 through this cast.
        actionData.actionID = (ushort)action;
        actionData.data = data;
        frameActions.Add(actionData);
    }

    /// <summary>
    /// The payload is a 2-byte id followed by 2 bytes per argument, with no count. Example: id 5
    /// with arguments 3 and 7 gives 2 + 4 = 6 bytes. Omitting the arguments gives an id-only
    /// payload, while passing an explicit null throws on Length.
    /// </summary>
    public void RecordAction(ActionType action,int id,params ushort[] arguments)
    {
        if (!isRecording)
        {
            return;
        }

        byte[] data = null;
        byte[] key = BitConverter.GetBytes((ushort)id);

        // Don't write count, just assume that each use knows how many args there can be.

        byte[] arg = new byte[arguments.Length * 2];
        for (int Ax = 0; Ax < arguments.Length; Ax++)
        {
            // Each ushort is split into its two bytes in BitConverter order and placed at
            // positions 2*Ax and 2*Ax+1.
            byte[] c = BitConverter.GetBytes(arguments[Ax]);
            arg[Ax * 2] = c[0];
            arg[Ax * 2 + 1] = c[1];
        }

        using (MemoryStream stream = new MemoryStream())
        {
            stream.Write(key, 0, key.Length);
            // Arg
            stream.Write(arg, 0, arg.Length);

            data = stream.ToArray();
        }

        ActionDataBytes actionData = new ActionDataBytes();
        actionData.actionID = (ushort)action;
        actionData.data = data;
        frameActions.Add(actionData);
    }

    /// <summary>
    /// Unlike RecordObject, every component is written, giving a fixed 40-byte payload: the 2-byte
    /// id, the 2-byte objectID (also cut to 16 bits), then nine 4-byte floats for position,
    /// rotation and scale.
    /// </summary>
    public void RecordCreateObject(int id,int objectID, Vector3 pos, Vector3 rot, Vector3 scl)
    {
        if (!isRecording)
        {
            return;
        }

        byte[] key = BitConverter.GetBytes((ushort)id);
        byte[] identifier = BitConverter.GetBytes((ushort)objectID);

        byte[] posX = BitConverter.GetBytes(pos.x);
        byte[] posY = BitConverter.GetBytes(pos.y);
        byte[] posZ = BitConverter.GetBytes(pos.z);

        byte[] rotX = BitConverter.GetBytes(rot.x);
        byte[] rotY = BitConverter.GetBytes(rot.y);
        byte[] rotZ = BitConverter.GetBytes(rot.z);

        byte[] sclX = BitConverter.GetBytes(scl.x);
        byte[] sclY = BitConverter.GetBytes(scl.y);
        byte[] sclZ = BitConverter.GetBytes(scl.z);

        byte[] data = null;

        using (MemoryStream stream = new MemoryStream())
        {
            stream.Write(key, 0, key.Length);
            stream.Write(identifier, 0, identifier.Length);
            stream.Write(posX, 0, posX.Length);
            stream.Write(posY, 0, posY.Length);
            stream.Write(posZ, 0, posZ.Length);
            stream.Write(rotX, 0, rotX.Length);
            stream.Write(rotY, 0, rotY.Length);
            stream.Write(rotZ, 0, rotZ.Length);
            stream.Write(sclX, 0, sclX.Length);
            stream.Write(sclY, 0, sclY.Length);
            stream.Write(sclZ, 0, sclZ.Length);

            data = stream.ToArray();
        }

        ActionDataBytes actionData = new ActionDataBytes();
        actionData.actionID = (ushort)ActionType.CREATE_OBJECT;
        actionData.data = data;
        frameActions.Add(actionData);
    }

    /// <summary>
    /// Uses the same 40-byte layout as RecordCreateObject, tagged CREATE_PUPPET instead.
    /// </summary>
    public void RecordCreatePuppet(int id, int puppetID, Vector3 pos, Vector3 rot, Vector3 scl)
    {
        if (!isRecording)
        {
            return;
        }

        byte[] key = BitConverter.GetBytes((ushort)id);
        byte[] identifier = BitConverter.GetBytes((ushort)puppetID);

        byte[] posX = BitConverter.GetBytes(pos.x);
        byte[] posY = BitConverter.GetBytes(pos.y);
        byte[] posZ = BitConverter.GetBytes(pos.z);

        byte[] rotX = BitConverter.GetBytes(rot.x);
        byte[] rotY = BitConverter.GetBytes(rot.y);
        byte[] rotZ = BitConverter.GetBytes(rot.z);

        byte[] sclX = BitConverter.GetBytes(scl.x);
        byte[] sclY = BitConverter.GetBytes(scl.y);
        byte[] sclZ = BitConverter.GetBytes(scl.z);

        byte[] data = null;

        using (MemoryStream stream = new MemoryStream())
        {
            stream.Write(key, 0, key.Length);
            stream.Write(identifier, 0, identifier.Length);
            stream.Write(posX, 0, posX.Length);
            stream.Write(posY, 0, posY.Length);
            stream.Write(posZ, 0, posZ.Length);
            stream.Write(rotX, 0, rotX.Length);
            stream.Write(rotY, 0, rotY.Length);
            stream.Write(rotZ, 0, rotZ.Length);
            stream.Write(sclX, 0, sclX.Length);
            stream.Write(sclY, 0, sclY.Length);
            stream.Write(sclZ, 0, sclZ.Length);

            data = stream.ToArray();
        }

        ActionDataBytes actionData = new ActionDataBytes();
        actionData.actionID = (ushort)ActionType.CREATE_PUPPET;
        actionData.data = data;
        frameActions.Add(actionData);
    }

    #endregion

    #region RecorderControls

    /// <summary>
    /// Start recording
    /// </summary>
    public void StartRecording()
    {
        // Dont pass.
        if (isRecording)
        {
            return;
        }

        // The buffers are created lazily and kept across stops, so starting again after
        // StopRecording keeps appending to the same scene in progress.
        isRecording = true;

        if (currentScenes == null)
        {
            currentScenes = new List<FrameData>();
        }
        if (frameChanges == null)
        {
            frameChanges = new List<GameObjectDataBytes>();
        }
        if (frameActions == null)
        {
            frameActions = new List<ActionDataBytes>();
        }

        onRecordingChanged?.Invoke(isRecording);
    }

    /// <summary>
    /// Stop recording and store current scene.
    /// </summary>
    public void FinishedRecordingScene()
    {
        if (isRecording)
        {
            isRecording = false;

            onRecordingChanged?.Invoke(isRecording);
        }

        // The scene is snapshotted into a new list before the scene in progress is cleared. This
        // runs even when recording had already stopped, so a second call in a row stores an extra
        // empty scene.
        var s = new List<FrameData>();
        if (currentScenes != null)
            s.AddRange(currentScenes);
        scenes.Add(s);

        currentScenes?.Clear();
    }

    /// <summary>
    /// Pauses without touching recorded data; the scene in progress stays open for the next
    /// StartRecording.
    /// </summary>
    public void StopRecording()
    {
        if (isRecording)
        {
            isRecording = false;
            onRecordingChanged?.Invoke(isRecording);
        }
    }

    /// <summary>
    /// Drops the finished scenes, the scene in progress and any frame buffers not yet flushed.
    /// </summary>
    public void ResetRecording()
    {
        if (isRecording)
        {
            isRecording = false;
            onRecordingChanged?.Invoke(isRecording);
        }

        scenes.Clear();
        currentScenes?.Clear();
        frameActions?.Clear();
        frameChanges?.Clear();
    }

    /// <summary>
    /// Remove the last recorded scene.
    /// </summary>
    public void ScrapLastScene()
    {
        if (scenes == null || scenes.Count == 0)
        {
            return;
        }

        // Only finished scenes are affected; the scene in progress is left as it is.
        scenes.RemoveAt(scenes.Count - 1);
    }

    public bool IsRecording()
    {
        return isRecording;
    }

    /// <summary>
    /// Counts the frames in the scene in progress, not the finished scenes.
    /// </summary>
    public int GetRecordingCount()
    {
        if (currentScenes == null)
        {
            return 0;
        }

        return currentScenes.Count;
    }

    public FrameData[] GetLastScene()
    {
        // With no scenes this asks for index -1, which GetScene turns into null.
        return GetScene(scenes.Count - 1);
    }

    public FrameData[] GetScene(int index)
    {
        if (index < 0 || index >= scenes.Count)
        {
            return null;
        }

        // Returns a new array, but each FrameData in it still shares its changes and actions
        // arrays with the stored frame.
        return scenes[index].ToArray();
    }

    public int GetSceneCount()
    {
        return scenes.Count;
    }

    public void DebugLogScenes()
    {
        print("There are " + scenes.Count + " recorded");
    }

    #endregion
}
