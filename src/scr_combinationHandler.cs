/*
 * Decides whether dropping one puppet onto another matches a combination rule, then applies that
 * rule through the inventory and sorting singletons. The rules come from a CombinationRules asset
 * loaded in Start, so Check must not be called before Start has run. Check returns the index of
 * the first matching rule. CheckAndExecute uses that index to pick the rule it passes to
 * ExecuteRule, and the other Check overload discards the index.
 */
using UnityEngine;

public class scr_combinationHandler : MonoBehaviour
{
    private CombinationRules combinations;

    void Start()
    {
        combinations = (CombinationRules)Resources.Load("PuppetCombinations");
    }

    public bool Check(int droppedID, scr_puppetGroup droppedGroup, int subjectID, scr_puppetGroup subjectGroup, scr_puppet subjectPuppet, out int ruleIndex)
    {
        ruleIndex = -1;

        // Rules are tried in list order and the first match wins, so an earlier rule takes
        // priority over a later rule with the same drop.
        for(int i=0;i<combinations.rules.Count;i++)
        {
            // A rule without worksWhenParented never matches a subject that is parented.
            if(!combinations.rules[i].worksWhenParented && subjectPuppet.IsParented())
            {
                continue;
            }
            
            if(combinations.rules[i].drops.Contains(droppedID))
            {
                // A rule matches the subject either by puppet type or by its list of subject IDs,
                // chosen by useSubjectType.
                if(combinations.rules[i].useSubjectType)
                {
                    if(subjectPuppet.GetPuppetType() == combinations.rules[i].subjectType)
                    {
                        ruleIndex = i;
                        break;
                    }
                }
                else
                {
                    if(combinations.rules[i].subjects.Contains(subjectID))
                    {
                        ruleIndex = i;
                        break;
                    }
                }
            }
        }
        
        if(ruleIndex >= 0 )
        {
            return true;
        }

        return false;
    }

    public bool Check(int droppedID, scr_puppetGroup droppedGroup, int subjectID, scr_puppetGroup subjectGroup, scr_puppet subjectPuppet)
    {
        int index = -1;

        return Check(droppedID, droppedGroup, subjectID, subjectGroup, subjectPuppet, out index);
    }

    public bool CheckAndExecute(int droppedID, scr_puppetGroup droppedGroup, int subjectID, scr_puppetGroup subjectGroup, scr_puppet subjectPuppet)
    {
        int index = -1;
        Check(droppedID, droppedGroup, subjectID, subjectGroup, subjectPuppet, out index);

        if(index >= 0)
        {
            ExecuteRule(combinations.rules[index], droppedGroup, subjectGroup, subjectPuppet);
            return true;
        }

        return false;
    }

    void ExecuteRule(CombinationRule rule, scr_puppetGroup droppedGroup, scr_puppetGroup subjectGroup, scr_puppet subjectPuppet)
    {
        switch(rule.changeType)
        {
            case CombinationRuleType.CHANGE_PUPPET:
                scr_inventory.Instance.ReplacePuppet(rule.result, subjectPuppet);
                break;
            case CombinationRuleType.CREATE_PUPPET:
                // The new puppet takes the subject's base scale index but the dropped puppet's
                // position and rotation.
                int scaleIndex = subjectGroup.GetBasePuppet().GetScaleIndex();
                scr_puppetGroup newPuppetGroup = scr_inventory.Instance.CreatePuppet(rule.result, droppedGroup.transform.position, droppedGroup.transform.eulerAngles, scaleIndex, true);

                // A dropped puppet that is kept is drawn in front of the new one; a dropped puppet
                // that is about to be destroyed needs no reordering.
                if(!rule.destroyDroppedPuppet)
                {
                    scr_sorting.Instance.MoveBehind(newPuppetGroup, droppedGroup);
                }

                break;
            case CombinationRuleType.CHANGE_SKIN_TONE:
                subjectPuppet.IncreaseSkinTone();
                break;
            case CombinationRuleType.PLAY_ANIMATION:
                subjectPuppet.PlayAnimation(rule.animationName, 0);
                break;
            case CombinationRuleType.SWAP_GENDER:
                if(subjectPuppet.HaveOppositeGender())
                {
                    scr_inventory.Instance.ReplacePuppet(subjectPuppet.GetOppositeGenderID(), subjectPuppet);
                }
                break;
        }

        // This runs after the switch for every change type, so any rule can consume the dropped
        // puppet.
        if(rule.destroyDroppedPuppet)
        {
            scr_inventory.Instance.DestroyPuppet(droppedGroup);
        }

        if(rule.spawnEffect)
        {
            // The effect spawns at the dropped puppet's position with no rotation and scale index
            // 1.
            scr_inventory.Instance.CreatePuppet(rule.effect, droppedGroup.GetTransform().position, Vector3.zero, 1, true);
        }
    }
}
