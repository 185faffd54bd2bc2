using System.Linq;
using UnityEngine;
using Xunit;

public class PuppetTests
{
    static scr_puppet[] Puppets(string name)
    {
        return Object.FindObjectsOfType<scr_puppet>().Where(p => p.GetPuppetData().puppetName == name).ToArray();
    }

    static int CrownedKnights()
    {
        return Puppets("Crown").Count(p => p.GetParent() != null && p.GetParent().GetPuppetData().puppetName == "Knight");
    }

    // Job 17: the puppet test scene loads every puppet, puts each kind of puppet on the test character's point of its
    // kind, and lays every puppet out once more on its own.
    [Fact]
    public void PuppetTestSceneAttachesEveryKindOfPuppet()
    {
        Game.Run(PuppetTestScene.NAME, "wait 1");

        scr_puppet[] onKnights = Object.FindObjectsOfType<scr_puppet>().Where(p => p.GetParent() != null && p.GetParent().GetPuppetData().puppetName == "Knight").ToArray();
        foreach (AttachmentType point in new[] { AttachmentType.HAT, AttachmentType.FACE, AttachmentType.HAND, AttachmentType.LOWER_FACE, AttachmentType.MAKE_UP, AttachmentType.BACK })
        {
            Assert.Contains(onKnights, p => p.GetParentedAttachmentPoint().attachmentType == point && p.GetAttachestTo() == point);
        }
        foreach (PuppetData data in Resources.LoadAll<PuppetData>("Puppets"))
        {
            Assert.Contains(Object.FindObjectsOfType<scr_puppet>(), p => p.GetID() == data.GetID() && p.GetParent() == null);
        }
    }

    // Job 8: acting with the puppets on the stage: a crown is grabbed, moved and dropped on a knight's hat point; the
    // knight with its crown is stamped; the anvil let go in the air falls to the ground (its drop effect); dropped on a
    // knight it makes the knight dizzy (its emotion); a backdrop button changes the backdrop.
    [Fact]
    public void ActingWithPuppetsAttachesStampsFiresEffectsAndChangesEmotionAndBackdrop()
    {
        Game.Run(PuppetTestScene.NAME, "wait 1");
        scr_puppet crown = Puppets("Crown").Last(), knight = Puppets("Knight").Last(), anvil = Puppets("Anvil").Last();
        int crowned = CrownedKnights();

        Game.Continue("aim right Crown", "hold trigger right", "wait 0.3", "aim right Knight", "wait 0.3", "release trigger right", "wait 0.3");
        Assert.Equal(knight, crown.GetParent());
        Assert.Equal(AttachmentType.HAT, crown.GetParentedAttachmentPoint().attachmentType);

        Game.Continue("hold trigger right", "wait 0.3", "press Two right", "wait 0.3", "release trigger right", "wait 0.3");
        Assert.Equal(crowned + 2, CrownedKnights());

        Game.Continue("aim right Anvil", "hold trigger right", "wait 0.3", "aim right BackdropCastle", "wait 0.3", "release trigger right", "wait 0.3");
        Assert.Equal(-0.89f, anvil.transform.position.y, 3);

        Game.Continue("aim right Anvil", "hold trigger right", "wait 0.3", "aim right Knight", "wait 0.3", "release trigger right", "wait 0.3");
        Assert.Contains(Puppets("Knight"), p => p.GetCurrentEmotion() == scr_puppetEmotions.EmotionType.DIZZY);
        Assert.Empty(Puppets("Anvil"));

        Game.Continue("click BackdropSea", "wait 0.3");
        Assert.Equal("Sea", GameObject.Find("Backdrop").GetComponent<MeshRenderer>().sharedMaterial.mainTexture.name);
    }
}
