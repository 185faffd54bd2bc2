/*
 * Builds a grid of puppets for checking attachments by eye. Start loads every PuppetData from the
 * Puppets resources and groups the non-prop ones by the type they attach to. It then starts the
 * SetUp coroutine, which finds the inventory and creates all puppets through it. SetUp runs four
 * passes: the main test puppet with each item of six attachment types, each attachable puppet
 * dressed with the two child batches, each character with every item it allows, and finally every
 * puppet bare. All passes share one position cursor moved by NextPosition and NewRow, and they
 * yield after each placement so creation spreads over frames.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class scr_puppetTestScene : MonoBehaviour {
    /// <summary>
    /// Base puppet that each item of the six first-pass attachment types is fitted onto, one fresh
    /// copy per item.
    /// </summary>
    public PuppetData mainTestPuppet;
    /// <summary>
    /// Items fitted to every matching point of each attachable puppet, on the first of the two
    /// cells that puppet uses.
    /// </summary>
    public PuppetData[] childTestPuppets;
    /// <summary>
    /// Items for the second copy of each attachable puppet, which is placed one cell after the
    /// first.
    /// </summary>
    public PuppetData[] childTestPuppetsBatchTwo;

    /// <summary>
    /// Looked up in SetUp after the first frame ends, not in Start.
    /// </summary>
    private scr_inventory inventory;
    /// <summary>
    /// One instance is reused for every yield, and each yield resumes once 0.005 seconds of game
    /// time have passed.
    /// </summary>
    private WaitForSeconds wait = new WaitForSeconds(0.005f);

    /// <summary>
    /// Every PuppetData under Resources/Puppets, props included, in the order LoadAll returns them.
    /// </summary>
    private List<PuppetData> allPuppets = new List<PuppetData>();
    /// <summary>
    /// Non-prop puppets keyed by their attachesTo value cast to int. SetUp indexes this directly,
    /// so each type it visits must have at least one puppet or the lookup throws.
    /// </summary>
    private Dictionary<int, List<PuppetData>> puppetsByAttachment = new Dictionary<int, List<PuppetData>>();

    /// <summary>
    /// Only x is read, as the left column of each new row, so rows start at y zero and go downward.
    /// </summary>
    private Vector3 startPositions = Vector3.zero;
    /// <summary>
    /// Cursor where the next puppet is created: x steps right by diffX within a row and y steps
    /// down by diffY per row.
    /// </summary>
    private Vector3 positions = Vector3.zero;
    /// <summary>
    /// Column spacing, widened to 0.5 before the dressed-puppet pass and kept for every later pass.
    /// </summary>
    private float diffX = 0.3f;
    private float diffY = 0.4f;
    /// <summary>
    /// Placements in the current row; NextPosition wraps to a new row on every tenth one.
    /// </summary>
    private int rowCount;

    private void Start ()
    {
        // Loading has to come first because SetUp reads allPuppets and puppetsByAttachment.
        LoadPuppets();
        StartCoroutine(SetUp());
    }

    private System.Collections.IEnumerator SetUp()
    {
        // Resumes at the end of the first frame, after the scene objects active at load have run
        // Start.
        yield return new WaitForEndOfFrame();
        // FindObjectOfType returns null when no scr_inventory exists, and every CreatePuppet call
        // below goes through this reference.
        inventory = FindObjectOfType<scr_inventory>();
        AttachmentType type = AttachmentType.NONE;
        List<PuppetData> puppets = null;

        // First pass: for each attachment type in turn, each puppet of that type goes on its own
        // copy of the main test puppet, one pair per cell.
        type = AttachmentType.HAT;
        puppets = puppetsByAttachment[(int)type];
        for (int i = 0; i < puppets.Count; i++)
        {
            // The base and the item are both created at the cursor. If the base has no point of
            // this type, the item stays unattached in the same cell.
            scr_puppetGroup basePuppet = inventory.CreatePuppet(mainTestPuppet.GetID(), positions, Vector3.zero, 1, false);
            scr_puppetGroup attPuppet = inventory.CreatePuppet(puppets[i].GetID(), positions, Vector3.zero, 1, false);
            // Only the first point of this type is used, even if the base has several.
            scr_attachmentPoint point = GetAttachmentPointOfType(basePuppet, type);
            if (point != null)
            {
                point.AttachPuppet(attPuppet.GetBasePuppet());
            }
            // The cursor moves before the yield, so the next iteration resumes at the new cell.
            NextPosition();
            yield return wait;
        }

        // Each type starts on a fresh row, even when the previous type ended mid-row.
        NewRow();
        type = AttachmentType.FACE;
        puppets = puppetsByAttachment[(int)type];
        for (int i = 0; i < puppets.Count; i++)
        {
            scr_puppetGroup basePuppet = inventory.CreatePuppet(mainTestPuppet.GetID(), positions, Vector3.zero, 1, false);
            scr_puppetGroup attPuppet = inventory.CreatePuppet(puppets[i].GetID(), positions, Vector3.zero, 1, false);
            scr_attachmentPoint point = GetAttachmentPointOfType(basePuppet, type);
            if (point != null)
            {
                point.AttachPuppet(attPuppet.GetBasePuppet());
            }
            NextPosition();
            yield return wait;
        }

        NewRow();
        type = AttachmentType.HAND;
        puppets = puppetsByAttachment[(int)type];
        for (int i = 0; i < puppets.Count; i++)
        {
            scr_puppetGroup basePuppet = inventory.CreatePuppet(mainTestPuppet.GetID(), positions, Vector3.zero, 1, false);
            scr_puppetGroup attPuppet = inventory.CreatePuppet(puppets[i].GetID(), positions, Vector3.zero, 1, false);
            scr_attachmentPoint point = GetAttachmentPointOfType(basePuppet, type);
            if (point != null)
            {
                point.AttachPuppet(attPuppet.GetBasePuppet());
            }
            NextPosition();
            yield return wait;
        }

        NewRow();
        type = AttachmentType.LOWER_FACE;
        puppets = puppetsByAttachment[(int)type];
        for (int i = 0; i < puppets.Count; i++)
        {
            scr_puppetGroup basePuppet = inventory.CreatePuppet(mainTestPuppet.GetID(), positions, Vector3.zero, 1, false);
            scr_puppetGroup attPuppet = inventory.CreatePuppet(puppets[i].GetID(), positions, Vector3.zero, 1, false);
            scr_attachmentPoint point = GetAttachmentPointOfType(basePuppet, type);
            if (point != null)
            {
                point.AttachPuppet(attPuppet.GetBasePuppet());
            }
            NextPosition();
            yield return wait;
        }

        NewRow();
        type = AttachmentType.MAKE_UP;
        puppets = puppetsByAttachment[(int)type];
        for (int i = 0; i < puppets.Count; i++)
        {
            scr_puppetGroup basePuppet = inventory.CreatePuppet(mainTestPuppet.GetID(), positions, Vector3.zero, 1, false);
            scr_puppetGroup attPuppet = inventory.CreatePuppet(puppets[i].GetID(), positions, Vector3.zero, 1, false);
            scr_attachmentPoint point = GetAttachmentPointOfType(basePuppet, type);
            if (point != null)
            {
                point.AttachPuppet(attPuppet.GetBasePuppet());
            }
            NextPosition();
            yield return wait;
        }

        NewRow();
        type = AttachmentType.BACK;
        puppets = puppetsByAttachment[(int)type];
        for (int i = 0; i < puppets.Count; i++)
        {
            scr_puppetGroup basePuppet = inventory.CreatePuppet(mainTestPuppet.GetID(), positions, Vector3.zero, 1, false);
            scr_puppetGroup attPuppet = inventory.CreatePuppet(puppets[i].GetID(), positions, Vector3.zero, 1, false);
            scr_attachmentPoint point = GetAttachmentPointOfType(basePuppet, type);
            if (point != null)
            {
                point.AttachPuppet(attPuppet.GetBasePuppet());
            }
            NextPosition();
            yield return wait;
        }

        // The two NewRow calls leave one empty row. Changing diffX between them has no effect on
        // them, because NewRow only resets x to the start column and subtracts diffY.
        NewRow();
        diffX = 0.5f;
        NewRow();
        // Second pass: each puppet with attachment points, except props, social and items, is
        // placed twice side by side, dressed first with childTestPuppets and then with
        // childTestPuppetsBatchTwo.
        for (int i = 0; i < allPuppets.Count; i++)
        {
            PuppetType puppetType = allPuppets[i].type;
            if (allPuppets[i].attachmentPoints.Count == 0 ||
                puppetType == PuppetType.PROPS || 
                puppetType == PuppetType.SOCIAL ||
                puppetType == PuppetType.ITEMS)
            {
                continue;
            }
            scr_puppetGroup basePuppet = inventory.CreatePuppet(allPuppets[i].GetID(), positions, Vector3.zero, 1, false);
            for (int j = 0; j < childTestPuppets.Length; j++)
            {
                // Every point matching the child's attachesTo gets its own new instance, so a base
                // with two such points gets two copies. A base with none creates no instance for
                // that child.
                scr_attachmentPoint[] points = GetAllAttachmentPointOfType(basePuppet, childTestPuppets[j].attachesTo);
                for (int k = 0; k < points.Length; k++)
                {
                    scr_puppetGroup attPuppet = inventory.CreatePuppet(childTestPuppets[j].GetID(), positions, Vector3.zero, 1, false);
                    points[k].AttachPuppet(attPuppet.GetBasePuppet());
                }
            }
            // Each base takes two cells, and the row starts at count zero, so every row holds
            // exactly five pairs.
            NextPosition();
            basePuppet = inventory.CreatePuppet(allPuppets[i].GetID(), positions, Vector3.zero, 1, false);
            for (int j = 0; j < childTestPuppetsBatchTwo.Length; j++)
            {
                scr_attachmentPoint[] points = GetAllAttachmentPointOfType(basePuppet, childTestPuppetsBatchTwo[j].attachesTo);
                for (int k = 0; k < points.Length; k++)
                {
                    scr_puppetGroup attPuppet = inventory.CreatePuppet(childTestPuppetsBatchTwo[j].GetID(), positions, Vector3.zero, 1, false);
                    points[k].AttachPuppet(attPuppet.GetBasePuppet());
                }
            }
            NextPosition();
            yield return wait;
        }

        // Third pass: one block per character, with a row for each of five attachment types that
        // the character's data declares.
        NewRow();

        for (int i = 0; i < allPuppets.Count; i++)
        {
            // Puppets that are not characters are skipped without moving the cursor.
            if (allPuppets[i].type != PuppetType.CHARACTERS)
            {
                continue;
            }
            type = AttachmentType.NONE;
            puppets = null;

            type = AttachmentType.HAT;
            // The check reads the data asset's attachmentPoints rather than a created instance, so
            // an absent type creates nothing and adds no row.
            if (PuppetDataHaveAttachmentPoint(allPuppets[i], type))
            {
                puppets = puppetsByAttachment[(int)type];
                for (int j = 0; j < puppets.Count; j++)
                {
                    // Items listed in the character's equipExceptions are skipped and take no
                    // cell.
                    if(ItemIsExcluded(allPuppets[i], puppets[j].GetID()))
                    {
                        continue;
                    }
                    scr_puppetGroup basePuppet = inventory.CreatePuppet(allPuppets[i].GetID(), positions, Vector3.zero, 1, false);
                    scr_puppetGroup attPuppet = inventory.CreatePuppet(puppets[j].GetID(), positions, Vector3.zero, 1, false);
                    scr_attachmentPoint point = GetAttachmentPointOfType(basePuppet, type);
                    if (point != null)
                    {
                        point.AttachPuppet(attPuppet.GetBasePuppet());
                    }
                    NextPosition();
                    yield return wait;
                }
                // The row still ends here when every item was excluded, which leaves an empty row.
                NewRow();
            }


            type = AttachmentType.FACE;
            if (PuppetDataHaveAttachmentPoint(allPuppets[i], type))
            {
                puppets = puppetsByAttachment[(int)type];
                for (int j = 0; j < puppets.Count; j++)
                {
                    if (ItemIsExcluded(allPuppets[i], puppets[j].GetID()))
                    {
                        continue;
                    }
                    scr_puppetGroup basePuppet = inventory.CreatePuppet(allPuppets[i].GetID(), positions, Vector3.zero, 1, false);
                    scr_puppetGroup attPuppet = inventory.CreatePuppet(puppets[j].GetID(), positions, Vector3.zero, 1, false);
                    scr_attachmentPoint point = GetAttachmentPointOfType(basePuppet, type);
                    if (point != null)
                    {
                        point.AttachPuppet(attPuppet.GetBasePuppet());
                    }
                    NextPosition();
                    yield return wait;
                }
                NewRow();
            }

            type = AttachmentType.BACK;
            if (PuppetDataHaveAttachmentPoint(allPuppets[i], type))
            {
                puppets = puppetsByAttachment[(int)type];
                for (int j = 0; j < puppets.Count; j++)
                {
                    if (ItemIsExcluded(allPuppets[i], puppets[j].GetID()))
                    {
                        continue;
                    }
                    scr_puppetGroup basePuppet = inventory.CreatePuppet(allPuppets[i].GetID(), positions, Vector3.zero, 1, false);
                    scr_puppetGroup attPuppet = inventory.CreatePuppet(puppets[j].GetID(), positions, Vector3.zero, 1, false);
                    scr_attachmentPoint point = GetAttachmentPointOfType(basePuppet, type);
                    if (point != null)
                    {
                        point.AttachPuppet(attPuppet.GetBasePuppet());
                    }
                    NextPosition();
                    yield return wait;
                }
                NewRow();
            }

            type = AttachmentType.LOWER_FACE;
            if (PuppetDataHaveAttachmentPoint(allPuppets[i], type))
            {
                puppets = puppetsByAttachment[(int)type];
                for (int j = 0; j < puppets.Count; j++)
                {
                    if (ItemIsExcluded(allPuppets[i], puppets[j].GetID()))
                    {
                        continue;
                    }
                    scr_puppetGroup basePuppet = inventory.CreatePuppet(allPuppets[i].GetID(), positions, Vector3.zero, 1, false);
                    scr_puppetGroup attPuppet = inventory.CreatePuppet(puppets[j].GetID(), positions, Vector3.zero, 1, false);
                    scr_attachmentPoint point = GetAttachmentPointOfType(basePuppet, type);
                    if (point != null)
                    {
                        point.AttachPuppet(attPuppet.GetBasePuppet());
                    }
                    NextPosition();
                    yield return wait;
                }
                NewRow();
            }

            type = AttachmentType.MAKE_UP;
            if (PuppetDataHaveAttachmentPoint(allPuppets[i], type))
            {
                puppets = puppetsByAttachment[(int)type];
                for (int j = 0; j < puppets.Count; j++)
                {
                    if (ItemIsExcluded(allPuppets[i], puppets[j].GetID()))
                    {
                        continue;
                    }
                    scr_puppetGroup basePuppet = inventory.CreatePuppet(allPuppets[i].GetID(), positions, Vector3.zero, 1, false);
                    scr_puppetGroup attPuppet = inventory.CreatePuppet(puppets[j].GetID(), positions, Vector3.zero, 1, false);
                    scr_attachmentPoint point = GetAttachmentPointOfType(basePuppet, type);
                    if (point != null)
                    {
                        point.AttachPuppet(attPuppet.GetBasePuppet());
                    }
                    NextPosition();
                    yield return wait;
                }
                NewRow();
            }
        }

        // Two row breaks leave a gap. The last pass then places every loaded puppet bare, props
        // included.
        NewRow();
        NewRow();
        for (int i = 0; i < allPuppets.Count; i++)
        {
            scr_puppetGroup basePuppet = inventory.CreatePuppet(allPuppets[i].GetID(), positions, Vector3.zero, 1, false);
            NextPosition();
            yield return wait;
        }
    }

    /// <summary>
    /// Props stay in allPuppets but never enter puppetsByAttachment. For example, two hats and one
    /// face item give a HAT key with two entries and a FACE key with one.
    /// </summary>
    private void LoadPuppets()
    {
        PuppetData[] all = Resources.LoadAll<PuppetData>("Puppets");
        
        allPuppets.AddRange(all);

        for (int i = 0; i < allPuppets.Count; i++)
        {
            if(allPuppets[i].type == PuppetType.PROPS)
            {
                continue;
            }
            // The enum is cast to int so the key matches the (int)type lookups in SetUp.
            int attachment = (int)allPuppets[i].attachesTo;
            if(!puppetsByAttachment.ContainsKey(attachment))
            {
                puppetsByAttachment.Add(attachment, new List<PuppetData>());
            }
            puppetsByAttachment[attachment].Add(allPuppets[i]);
        }
    }

    /// <summary>
    /// Scans the created base puppet's points in order and returns the first of the given type, or
    /// null when none match.
    /// </summary>
    private scr_attachmentPoint GetAttachmentPointOfType(scr_puppetGroup group, AttachmentType type)
    {
        scr_attachmentPoint[] points = group.GetBasePuppet().GetAttachmentPoints();
        for (int j = 0; j < points.Length; j++)
        {
            if (points[j].attachmentType == type)
            {
                return points[j];
            }
        }
        return null;
    }

    /// <summary>
    /// Same scan, but it collects every match in point order; an empty array means the base has no
    /// point of that type.
    /// </summary>
    private scr_attachmentPoint[] GetAllAttachmentPointOfType(scr_puppetGroup group, AttachmentType type)
    {
        List<scr_attachmentPoint> points = new List<scr_attachmentPoint>();
        scr_attachmentPoint[] all = group.GetBasePuppet().GetAttachmentPoints();
        for (int j = 0; j < all.Length; j++)
        {
            if (all[j].attachmentType == type)
            {
                points.Add(all[j]);
            }
        }
        return points.ToArray();
    }

    /// <summary>
    /// Checks the data asset rather than a created puppet, so the third pass can skip a type before
    /// creating anything.
    /// </summary>
    private bool PuppetDataHaveAttachmentPoint(PuppetData data, AttachmentType type)
    {
        for (int i = 0; i < data.attachmentPoints.Count; i++)
        {
            if(data.attachmentPoints[i].attachmentType == type)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Example: from a fresh row, the first nine calls step x out to 9 times diffX. The tenth call
    /// makes rowCount 10 and starts a new row instead of stepping, so each row has ten cells.
    /// </summary>
    private void NextPosition()
    {
        rowCount++;
        if(rowCount%10 == 0)
        {
            NewRow();
        }
        else
        {
            positions.x += diffX;
        }
    }

    private void NewRow()
    {
        // Resetting the count makes NextPosition's wrap count from the start of the row. The y
        // value only decreases, so rows stack downward without limit.
        rowCount = 0;
        positions.x = startPositions.x;
        positions.y -= diffY;
    }

    /// <summary>
    /// Linear scan of the puppet's equipExceptions IDs; returns true when itemID appears.
    /// </summary>
    private bool ItemIsExcluded(PuppetData basePuppet, int itemID)
    {
        for (int i = 0; i < basePuppet.equipExceptions.Length; i++)
        {
            if(basePuppet.equipExceptions[i] == itemID)
            {
                return true;
            }
        }
        return false;
    }
}
