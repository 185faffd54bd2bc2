using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

public class PuppetTests
{
    /// <summary>
    /// Matches by the data's puppetName, so attached puppets and puppets laid out on their own are
    /// returned together.
    /// </summary>
    static scr_puppet[] Puppets(string name)
    {
        return Object.FindObjectsOfType<scr_puppet>().Where(p => p.GetPuppetData().puppetName == name).ToArray();
    }

    /// <summary>
    /// Counts crowns whose direct parent is a knight; a crown further down a knight's branch is not
    /// counted.
    /// </summary>
    static int CrownedKnights()
    {
        return Puppets("Crown").Count(p => p.GetParent() != null && p.GetParent().GetPuppetData().puppetName == "Knight");
    }

    // The puppet test scene loads every puppet, puts each kind of puppet on the test character's point of its
    // kind, and lays every puppet out once more on its own.
    [Fact]
    public void PuppetTestSceneAttachesEveryKindOfPuppet()
    {
        Game.Run(PuppetTestScene.NAME, "wait 1");

        // Only puppets whose direct parent is a knight, so each kind must be attached straight to
        // the test character.
        scr_puppet[] onKnights = Object.FindObjectsOfType<scr_puppet>().Where(p => p.GetParent() != null && p.GetParent().GetPuppetData().puppetName == "Knight").ToArray();
        foreach (AttachmentType point in new[] { AttachmentType.HAT, AttachmentType.FACE, AttachmentType.HAND, AttachmentType.LOWER_FACE, AttachmentType.MAKE_UP, AttachmentType.BACK })
        {
            // Both the point's type and the puppet's own attach type must match, so a puppet on
            // the wrong point fails the check.
            Assert.Contains(onKnights, p => p.GetParentedAttachmentPoint().attachmentType == point && p.GetAttachesTo() == point);
        }
        foreach (PuppetData data in Resources.LoadAll<PuppetData>("Puppets"))
        {
            // Every puppet data must also have one puppet with no parent, which is the copy laid
            // out on its own.
            Assert.Contains(Object.FindObjectsOfType<scr_puppet>(), p => p.GetID() == data.GetID() && p.GetParent() == null);
        }
    }

    // Acting with the puppets on the stage: a crown is grabbed, moved and dropped on a knight's hat point; the
    // knight with its crown is stamped; the anvil let go in the air falls to the ground (its drop effect); dropped on a
    // knight it makes the knight dizzy (its emotion); a backdrop button changes the backdrop.
    [Fact]
    public void ActingWithPuppetsAttachesStampsFiresEffectsAndChangesEmotionAndBackdrop()
    {
        Game.Run(PuppetTestScene.NAME, "wait 1");
        // The scene holds several puppets of each kind, so Last just picks one of them.
        scr_puppet crown = Puppets("Crown").Last(), knight = Puppets("Knight").Last(), anvil = Puppets("Anvil").Last();
        // Taken before acting so later counts are compared as differences, whatever the scene
        // already holds.
        int crowned = CrownedKnights();

        Game.Continue("aim right Crown", "hold trigger right", "wait 0.3", "aim right Knight", "wait 0.3", "release trigger right", "wait 0.3");
        Assert.Equal(knight, crown.GetParent());
        Assert.Equal(AttachmentType.HAT, crown.GetParentedAttachmentPoint().attachmentType);

        // Expect two more than before: the crown put on the knight gives one, and the stamped copy
        // of the crowned knight gives another.
        Game.Continue("hold trigger right", "wait 0.3", "press Two right", "wait 0.3", "release trigger right", "wait 0.3");
        Assert.Equal(crowned + 2, CrownedKnights());

        Game.Continue("aim right Anvil", "hold trigger right", "wait 0.3", "aim right BackdropCastle", "wait 0.3", "release trigger right", "wait 0.3");
        // Checked to 3 decimal places, so the anvil must have come to rest rather than still be
        // falling.
        Assert.Equal(-0.89f, anvil.transform.position.y, 3);

        Game.Continue("aim right Anvil", "hold trigger right", "wait 0.3", "aim right Knight", "wait 0.3", "release trigger right", "wait 0.3");
        Assert.Contains(Puppets("Knight"), p => p.GetCurrentEmotion() == scr_puppetEmotions.EmotionType.DIZZY);
        // No anvil may remain anywhere, so the one dropped on the knight is used up.
        Assert.Empty(Puppets("Anvil"));

        Game.Continue("click BackdropSea", "wait 0.3");
        Assert.Equal("Sea", GameObject.Find("Backdrop").GetComponent<MeshRenderer>().sharedMaterial.mainTexture.name);
    }

    // Acting in the game scene: during John's acting turn (the phone in the game) he takes the knight, the
    // crown and the anvil from the word's quick slots: the knight held is stamped; the crown dropped on a knight sits
    // on its hat; the anvil let go in the air falls to the ground (its drop effect).
    [Fact]
    public void ActingWithPuppetsInTheGameSceneStampsAttachesAndFiresEffects()
    {
        Game.Start(HostScene.NAME);
        PlayerPrefs.SetFloat("PuppetFever-time", 60f);
        // The phone program's last wait keeps it connected past the test; the finally block ends
        // it earlier.
        Process phone = Game.StartProgram(CompanionScene.NAME, "wait 1", "click ButtonContinue", "wait 8", "click Room(Clone)", "wait 1", "click ButtonConnect", "wait 600", "quit");
        try
        {
            // The host's own local connection is one entry, so more than one means the phone has
            // joined.
            Until(() => NetworkServer.connections.Count > 1);
            Game.Continue("wait 1", "aim right John", "press trigger", "wait 0.5", "hold trigger", "wait 0.2", "aim right Seat1", "wait 0.2", "release trigger", "wait 0.5",
                "click StartGame", "wait 2", "headset off", "wait 1", "headset on", "wait 0.5", "hold trigger", "wait 1.5", "release trigger");
            // Network timing varies, so the test polls for the state instead of waiting a fixed
            // time.
            Until(() => Object.FindObjectOfType<scr_multiplayer>().GetCurrentState() == scr_multiplayer.MultiplayerStates.PICK_WORD);
            Game.Continue("wait 3", "aim right WordCard(Clone)", "wait 0.2", "hold trigger", "wait 0.3", "aim right CardMachineAnchor", "wait 0.5", "release trigger");
            Until(() => Object.FindObjectOfType<scr_multiplayer>().GetCurrentState() == scr_multiplayer.MultiplayerStates.ACTING);

            Game.Continue("aim right QuickSlot1", "hold trigger", "wait 0.3", "aim right BackdropPinForest", "wait 0.3", "press Two right", "wait 0.3", "release trigger", "wait 0.3",
                "aim right QuickSlot2", "hold trigger", "wait 0.3", "aim right Knight", "wait 0.3", "release trigger", "wait 0.3");
            // Pressing Two while holding the knight from the first slot stamps it, which leaves
            // two knights.
            Assert.Equal(2, Puppets("Knight").Length);
            Assert.Equal(1, CrownedKnights());
            Game.Continue("aim right QuickSlot3", "hold trigger", "wait 0.3", "aim right BackdropPinCastle", "wait 0.3", "release trigger", "wait 0.3");
            Assert.Equal(-0.89f, Puppets("Anvil").Single().transform.position.y, 3);
        }
        finally
        {
            // Runs even when an assertion fails, so no phone process outlives the test.
            phone.Kill();
        }
    }

    // In the Studio (the same stage as Puppet Fever's), the puppet master points at the right
    // side panel: its puppet box expands and shows its puppets; he takes the first, the sword, and lets it go on the stage.
    [Fact]
    public void SidePanelOpensAndAPanelPuppetIsTaken()
    {
        Game.Run(MenuScene.NAME, "wait 1", "click WelcomeOk", "wait 1.5", "click Studio", "wait 0.5", "click Singleplayer", "wait 5", "aim right PanelRight", "wait 1");
        // The right panel's box must show exactly 4 icons once it has expanded.
        Assert.Equal(4, Object.FindObjectsOfType<scr_panelItemIcon>().Count(icon => icon.transform.parent.name == "PanelRight"));

        Game.Continue("aim right Icon(Clone)", "hold trigger", "wait 0.3", "aim right BackdropPinForest", "wait 0.3", "release trigger", "wait 0.3");
        Assert.Equal(Stage.Z, Puppets("Sword").Single().transform.position.z, 3);
        Assert.Single(scr_inventory.Instance.GetActivePuppets());
        // No panel icon may remain after the take, in either panel.
        Assert.Empty(Object.FindObjectsOfType<scr_panelItemIcon>());
    }

    /// <summary>
    /// Every puppet made here sits at y 0 and z 4.5; the tests pass the same x, so the puppets
    /// overlap.
    /// </summary>
    static scr_puppetGroup Create(int id, float x)
    {
        return scr_inventory.Instance.CreatePuppet(id, new Vector3(x, 0f, 4.5f), Vector3.zero, 1, false);
    }

    static scr_attachmentPoint Point(scr_puppetGroup group, AttachmentType type)
    {
        return group.GetBasePuppet().GetAttachmentPoints().First(p => p.attachmentType == type);
    }

    [Fact]
    public void CopiedCombinationRuleKeepsItsEffect()
    {
        CombinationRule rule = new CombinationRule();
        rule.effect = 12;

        Assert.Equal(12, rule.Copy().effect);
    }

    // The crown's data marks it Royal (the third tag): it has that tag by index and by name, and no other.
    [Fact]
    public void PuppetHasTheTagsItsDataMarks()
    {
        Game.Start(PuppetTestScene.NAME);
        // Tags is a bit mask: 4 is 1 << 2, so only index 2 is set and index 0 is not. It is set
        // before the wait so the scene's crowns are built with it.
        Resources.Load<PuppetData>("Puppets/Crown").tags = 4;
        Game.Continue("wait 1");
        scr_puppet crown = Puppets("Crown").Last();

        Assert.True(crown.HaveTag(2));
        Assert.True(crown.HaveTag("Royal"));
        Assert.False(crown.HaveTag(0));
        Assert.False(crown.HaveTag("Weapon"));
    }

    // The crown's equip effect makes a castle: each crown the test scene puts on a knight makes one.
    [Fact]
    public void EquipEffectOfThePuppetsDataRuns()
    {
        Game.Start(PuppetTestScene.NAME);
        // Set before the wait, while the scene has not yet put crowns on knights, so their equip
        // runs with it.
        Resources.Load<PuppetData>("Puppets/Crown").effectEquip.createID = 9;
        Game.Continue("wait 1");

        // More than one castle shows that more than one crown's equip ran.
        Assert.True(Puppets("Castle").Length > 1);
    }

    // The old base puppet leaves the group with its whole branch: the sword in its hand and the glasses on the sword; the
    // crown, the new base, stays in the group.
    [Fact]
    public void DeparentingTheBasePuppetTakesItsGrandchildren()
    {
        Game.Start(PuppetTestScene.NAME);
        // Gives the sword a face point so the glasses can hang from it; done before the scene
        // loads its puppets.
        Resources.Load<PuppetData>("Puppets/Sword").attachmentPoints.Add(new AttachmentPointData { attachmentType = AttachmentType.FACE });
        Game.Continue("wait 1");
        scr_puppetGroup knight = Create(1, 5f), sword = Create(6, 5f), glasses = Create(3, 5f), crown = Create(2, 5f);
        Point(sword, AttachmentType.FACE).AttachPuppet(glasses);
        Point(knight, AttachmentType.HAND).AttachPuppet(sword);
        Point(knight, AttachmentType.HAT).AttachPuppet(crown);

        // The crown becomes the new base; the returned puppets are those that left the group.
        scr_puppet[] left = knight.DeparentBasePuppet(crown.GetBasePuppet());

        Assert.Contains(glasses.GetBasePuppet(), left);
        Assert.DoesNotContain(glasses.GetBasePuppet(), knight.GetPuppetsInGroup());
        Assert.Equal(knight, crown.GetBasePuppet().GetGroup());
    }

    [Fact]
    public void DestroyingAPuppetByItsPuppetTellsItsRemoval()
    {
        Game.Run(PuppetTestScene.NAME, "wait 1");
        scr_puppetGroup crown = Create(2, 5f);
        List<scr_puppetGroup> removed = new List<scr_puppetGroup>();
        // Subscribed after Create, so only the removal is recorded.
        scr_inventory.Instance.onPuppetRemoved += removed.Add;

        scr_inventory.Instance.DestroyPuppet(crown.GetBasePuppet());

        // Exactly one event, and it carries the group, not the puppet that was passed in.
        Assert.Equal(new[] { crown }, removed);
    }

    // A swing of a sword not held hits the crown it lies on each time it is swung (the hit makes a castle).
    [Fact]
    public void UnheldMeleeItemHitsAgainOnEachSwing()
    {
        Game.Run(PuppetTestScene.NAME, "wait 1");
        scr_puppetGroup sword = Create(6, 5f);
        // The knight in the projectile test is put on the same layer, so a miss there comes from
        // the holder rule alone.
        Create(2, 5f).GetBasePuppet().gameObject.layer = 8;
        scr_effectMeleeImpact melee = new GameObject("Melee").AddComponent<scr_effectMeleeImpact>();
        melee.transform.position = new Vector3(5f, 0f, 4.5f);
        melee.impactPuppet = Resources.Load<PuppetData>("Puppets/Castle");
        melee.Initialize(sword.GetBasePuppet());
        // Lets the spawned puppets and the effect settle before the castles are counted.
        Game.Continue("wait 0.1");
        int castles = Puppets("Castle").Length;

        melee.Activate(sword, false);
        // A second swing on the same target must hit again, so two swings give two castles.
        melee.Activate(sword, false);

        Assert.Equal(castles + 2, Puppets("Castle").Length);
    }

    // A knight fires the gun in his hand: the knight himself is no target, so nothing is hit.
    [Fact]
    public void ProjectileDoesNotHitItsHolder()
    {
        Game.Run(PuppetTestScene.NAME, "wait 1");
        scr_puppetGroup knight = Create(1, 5f), gun = Create(6, 5f);
        Point(knight, AttachmentType.HAND).AttachPuppet(gun);
        knight.GetBasePuppet().gameObject.layer = 8;
        scr_effectProjectileImpact projectile = new GameObject("Projectile").AddComponent<scr_effectProjectileImpact>();
        projectile.transform.position = new Vector3(5f, 0f, 4.5f);
        projectile.impactPuppet = Resources.Load<PuppetData>("Puppets/Castle");
        projectile.Initialize(gun.GetBasePuppet());
        Game.Continue("wait 0.1");
        int castles = Puppets("Castle").Length;

        projectile.Activate(knight, false);

        Assert.Equal(castles, Puppets("Castle").Length);
    }

    // The quick slots start hiding and are shown again before the hiding ends: they stay shown.
    [Fact]
    public void QuickInventoryShownAgainWhileHidingStaysShown()
    {
        Game.Run(PuppetTestScene.NAME, "wait 1");
        scr_quickInventoryPanel quick = Object.FindObjectOfType<scr_quickInventoryPanel>();

        // 0.2 s ends before the hiding does; the later 0.5 s lets any hiding still under way
        // finish.
        quick.DisablePickUps(true);
        Game.Continue("wait 0.2");
        quick.EnablePickUps();
        Game.Continue("wait 0.5");

        // It must be active and at full scale, so a hiding that finished late would fail here.
        Assert.True(quick.gameObject.activeSelf);
        Assert.Equal(Vector3.one, quick.transform.localScale);
    }

    // The left inventory is reset to its first panel while the inventory is hidden; shown with it, that panel is shown.
    [Fact]
    public void InventoryShownWithThePanelChosenWhileHidden()
    {
        Game.Run(PuppetTestScene.NAME, "wait 1");
        scr_inventory inventory = scr_inventory.Instance;
        scr_inventoryGroup first = inventory.inventoryGroupsLeft[0];
        // Clones the first group so a second left group exists; the wait lets the clone start.
        inventory.inventoryGroupsLeft.Add(Object.Instantiate(first, first.transform.parent));
        Game.Continue("wait 0.1");
        inventory.ChangeInventoryLeft(1);

        // Hide, then change, then show: the change made while hidden must be the panel that shows.
        inventory.HideInventoryGroups();
        inventory.ChangeInventoryLeft(0);
        inventory.ShowInventoryGroups(0, 0);

        Assert.True(first.GetComponentInChildren<scr_inventoryPanel>(true).gameObject.activeSelf);
        Assert.False(inventory.inventoryGroupsLeft[1].GetComponentInChildren<scr_inventoryPanel>(true).gameObject.activeSelf);
    }

    // A panel of its own (no panel group) with icons half a slot large: its icons are made, each with a hit area.
    [Fact]
    public void InventoryPanelWithoutAGroupMakesItsSmallIcons()
    {
        Game.Start(PuppetTestScene.NAME);
        // A copy, so the scene's own panel keeps its size and group.
        scr_inventoryPanel panel = Object.Instantiate(GameObject.Find("PanelLeft")).GetComponent<scr_inventoryPanel>();
        panel.iconSize = new Vector3(0.5f, 0.5f, 1f);

        panel.Initialize(null);

        Assert.Equal(4, panel.GetIcons().Length);
        Assert.All(panel.GetIcons(), icon => Assert.True(icon.GetComponent<BoxCollider>().size.x > 0f && icon.GetComponent<BoxCollider>().size.y > 0f));
    }

    // A story scene set up twice in a row spawns its puppets once.
    [Fact]
    public void StorySceneSetUpTwiceSpawnsItsPuppetsOnce()
    {
        Game.Run(PuppetTestScene.NAME, "wait 1");
        scr_storyTheaterScene theater = new GameObject("Theater").AddComponent<scr_storyTheaterScene>();
        theater.basePuppet = scr_inventory.Instance.puppetBase;
        theater.baseMaster = scr_inventory.Instance.masterPuppet;
        theater.puppetPlane = GameObject.Find("PuppetPlane").transform;
        // No constructor runs, so every field not set below stays at its default.
        ScenePuppetEntry entry = (ScenePuppetEntry)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(typeof(ScenePuppetEntry));
        entry.data = Resources.Load<PuppetData>("Puppets/Anvil");
        entry.childs = new List<ScenePuppetEntry>();
        entry.attachmentIndex = -1;
        StorySceneData scene = new StorySceneData();
        scene.scenePuppets = new List<ScenePuppetEntry> { entry };
        int anvils = Puppets("Anvil").Length;

        // The second set-up of the same scene must not spawn the anvil again, so the count rises
        // by one only.
        theater.SetUpScene(scene);
        theater.SetUpScene(scene);

        Assert.Equal(anvils + 1, Puppets("Anvil").Length);
    }

    /// <summary>
    /// Polls in 0.1 s game steps and fails after 60 s of real time; a condition already true costs
    /// no wait.
    /// </summary>
    static void Until(System.Func<bool> condition)
    {
        for (Stopwatch time = Stopwatch.StartNew(); !condition(); Game.Continue("wait 0.1"))
        {
            Assert.True(time.Elapsed.TotalSeconds < 60, "Timed out");
        }
    }
}
