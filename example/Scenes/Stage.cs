using System.Collections.Generic;
using UnityEngine;

// The stage and its puppets: inventory, puppet plane, sorting, dressing locker, backdrops; shared by the game scene and the puppet test scene.
public static class Stage
{
    public const float Z = 4.5f;   // the puppet plane, in front of the puppet master

    // Builds the stage at z = Z and returns its root. Needs the scene's scr_controlHandler and scr_soundhandlerMP.
    public static Transform Build()
    {
        Transform stage = new GameObject("Stage").transform;
        stage.position = new Vector3(0f, 0f, Z);
        GameObject plane = Child("PuppetPlane", stage, Vector3.zero);
        plane.layer = LayerMask.NameToLayer("Puppet Plane");
        plane.AddComponent<BoxCollider>().size = new Vector3(20f, 20f, 0.001f);
        new GameObject("PuppetPool").AddComponent<scr_puppetPool>();

        // Prefabs (kept under an inactive holder, so only their copies run): the puppet, its group, an inventory icon and
        // the character puppet (its mesh is the rig below, its emotions change its materials).
        Transform prefabs = Child("Prefabs", stage, Vector3.zero).transform;
        prefabs.gameObject.SetActive(false);
        scr_puppet puppet = Child("Puppet", prefabs, Vector3.zero, typeof(AudioSource), typeof(HighlightingSystem.Highlighter), typeof(scr_puppetHighlight)).AddComponent<scr_puppet>();
        Child("mesh", puppet.transform, Vector3.zero, typeof(MeshRenderer), typeof(MeshFilter));
        Child("mirror", puppet.transform, Vector3.zero, typeof(MeshRenderer), typeof(MeshFilter));
        scr_puppetGroup group = Child("PuppetGroup", prefabs, Vector3.zero, typeof(scr_puppetGroupHighlighter)).AddComponent<scr_puppetGroup>();
        scr_panelItemIcon icon = Child("Icon", prefabs, Vector3.zero, typeof(BoxCollider)).AddComponent<scr_panelItemIcon>();
        Child("icon", icon.transform, Vector3.zero, typeof(SpriteRenderer));
        scr_puppet character = Child("PuppetCharacter", prefabs, Vector3.zero, typeof(AudioSource), typeof(HighlightingSystem.Highlighter), typeof(scr_puppetHighlight), typeof(scr_puppetEmotions)).AddComponent<scr_puppet>();

        PuppetArt();

        // The inventory: panel groups first, so that their icons exist when the inventory starts. Their puppet boxes'
        // animator controller: the box hovered (its jank played, "Hover" set) expands, and its Expand state opens the panel.
        RuntimeAnimatorController box = new RuntimeAnimatorController();
        box.AddTransition("Jank", "Hover", "Expand");
        box.AddBehaviour("Expand", typeof(behaviour_puppetbox_expand));
        scr_inventoryGroup left = Side(stage, "Left", -1.5f, GroupOrientation.LEFT, box, icon, "Knight", "Crown", "Glasses", "Beard");
        scr_inventoryGroup right = Side(stage, "Right", 1.5f, GroupOrientation.RIGHT, box, icon, "Sword", "Cape", "Anvil", "Castle");
        scr_quickInventoryPanel quick = Child("QuickInventory", stage, new Vector3(0f, -1.3f, -0.3f)).AddComponent<scr_quickInventoryPanel>();
        quick.baseIcon = icon;
        quick.colliderSize = new Vector3(0.1f, 0.1f, 0.01f);   // an icon a hand wide, clear of the buttons below the stage
        quick.positionOne = Child("QuickSlot1", quick.transform, new Vector3(-0.2f, 0f, 0f)).transform;
        quick.positionTwo = Child("QuickSlot2", quick.transform, Vector3.zero).transform;
        quick.positionThree = Child("QuickSlot3", quick.transform, new Vector3(0.2f, 0f, 0f)).transform;
        scr_inventory inventory = new GameObject("Inventory", typeof(scr_combinationHandler)).AddComponent<scr_inventory>();
        inventory.puppetBase = puppet;
        inventory.puppetBaseCharacters = character;
        inventory.masterPuppet = group;
        inventory.inventoryGroups = new List<scr_inventoryGroup>();
        inventory.inventoryGroupsLeft = new List<scr_inventoryGroup> { left };
        inventory.inventoryGroupsRight = new List<scr_inventoryGroup> { right };
        inventory.alwaysActivePanels = new scr_panelGroup[0];
        inventory.quickInventories = new scr_quickInventoryPanel[] { quick };

        // The backdrops: a pin (animated) with a button per backdrop, above the stage.
        scr_backdropLib backdrops = new GameObject("BackdropLib").AddComponent<scr_backdropLib>();
        backdrops.backdropBtns = new List<scr_button>();
        backdrops.backdropTextures = new List<Texture>();
        backdrops.backdropRenderer = Child("Backdrop", stage, new Vector3(0f, 0f, 0.5f), typeof(MeshRenderer)).GetComponent<MeshRenderer>();
        string[] names = { "Forest", "Castle", "Sea" };
        for (int i = 0; i < names.Length; i++)
        {
            GameObject pin = Child("BackdropPin" + names[i], stage, new Vector3(-0.6f + 0.6f * i, 2f, -0.3f), typeof(Animator));
            GameObject button = Child("Backdrop" + names[i], pin.transform, Vector3.zero);
            button.AddComponent<BoxCollider>().size = new Vector3(0.2f, 0.2f, 0.02f);
            backdrops.backdropBtns.Add(button.AddComponent<scr_button>());
            backdrops.backdropTextures.Add(Resources.Load<Texture2D>("Backdrops/" + names[i]));
        }

        // The dressing locker: a mask, a body, hands and a theatre front per character.
        scr_dressingLocker locker = new GameObject("DressingLocker").AddComponent<scr_dressingLocker>();
        int characters = System.Enum.GetValues(typeof(Characters)).Length;
        locker.masks = Objects("Mask", characters, locker.transform);
        locker.bodies = Objects("Body", characters, locker.transform);
        locker.hands = Objects("Hands", characters, locker.transform);
        locker.fronts = Objects("Front", characters, locker.transform);
        locker.sndChangeMask = new AudioSource[0];
        return stage;
    }

    // The puppets' art (loaded placeholders, kept between scenes), prepared alike by the VR game and the phone: the mesh
    // (its size is what the colliders and the aim use), the characters' rig (an animated skinned mesh with one bone) and
    // their animations, whose events set the emotions; the puppets' networked copy shows its emotions too.
    public static void PuppetArt()
    {
        Mesh mesh = Resources.Load<Mesh>("Meshes/Puppet");
        mesh.bounds = new Bounds(Vector3.zero, new Vector3(0.15f, 0.2f, 0.01f));
        GameObject rig = Resources.Load<GameObject>("Rigs/Humanoid");
        if (rig.GetComponent<Animator>() == null)
        {
            rig.AddComponent<Animator>();
            SkinnedMeshRenderer skin = rig.AddComponent<SkinnedMeshRenderer>();
            skin.sharedMesh = mesh;
            skin.bones = new Transform[] { rig.transform };
        }
        foreach (string emotion in new string[] { "Angry", "Dizzy", "Happy", "Sad", "Scared", "Sick" })
        {
            Resources.Load<RuntimeAnimatorController>("Animators/Humanoid").SetEvent("Humanoid Emotion " + emotion, "SetEmotion" + emotion);
        }
        GameObject copy = Resources.Load<scr_networkPuppetTest2>("NetworkPuppet").gameObject;
        if (copy.GetComponent<scr_puppetEmotions>() == null)
        {
            copy.AddComponent<scr_puppetEmotions>();
        }
    }

    // One side of the inventory: its group holds a panel group with one panel of puppets.
    static scr_inventoryGroup Side(Transform stage, string side, float x, GroupOrientation orientation, RuntimeAnimatorController box, scr_panelItemIcon icon, params string[] puppets)
    {
        Transform holder = Child("Inventory" + side, stage, new Vector3(x, 1.2f, -0.3f)).transform;
        scr_inventoryGroup group = Child("InventoryGroup" + side, holder, Vector3.zero).AddComponent<scr_inventoryGroup>();
        scr_panelGroup panels = Child("PanelGroup" + side, group.transform, Vector3.zero).AddComponent<scr_panelGroup>();
        panels.panelOrientation = orientation;
        group.groups = new scr_panelGroup[] { panels };
        scr_inventoryPanel panel = Child("Panel" + side, panels.transform, Vector3.zero, typeof(BoxCollider)).AddComponent<scr_inventoryPanel>();
        panels.panels = new scr_inventoryPanel[] { panel };
        // the panel's board (a unit square, its icons laid out on it), just behind the icons
        panel.panelBackground = Child("Background", panel.transform, new Vector3(0f, 0f, 0.05f));
        panel.panelBackground.AddComponent<BoxCollider>().size = new Vector3(1f, 1f, 0.01f);
        panel.puppetBox = Child("PuppetBox", panel.transform, Vector3.zero, typeof(Animator)).GetComponent<Animator>();
        panel.puppetBox.runtimeAnimatorController = box;
        panel.baseIcon = icon;
        panel.slotWidth = panel.slotHeight = 0.1f;
        foreach (string name in puppets)
        {
            panel.puppets.Add(Resources.Load<PuppetData>("Puppets/" + name));
        }
        return group;
    }

    static GameObject[] Objects(string name, int count, Transform parent)
    {
        GameObject[] objects = new GameObject[count];
        for (int i = 0; i < count; i++)
        {
            objects[i] = Child(name + i, parent, Vector3.zero);
        }
        return objects;
    }

    static GameObject Child(string name, Transform parent, Vector3 localPosition, params System.Type[] components)
    {
        GameObject go = new GameObject(name, components);
        go.transform.SetParent(parent, false);
        go.transform.localPosition = localPosition;
        return go;
    }
}
