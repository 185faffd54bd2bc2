/*
 * Defines authored combination rules as a ScriptableObject asset. Each CombinationRule lists
 * dropped puppet IDs, subject IDs and a result ID, plus presentation settings such as the effect,
 * the animation name and whether the dropped puppet is destroyed.
 * CombinationRules.GetRulesContainingPuppet selects, in list order, the rules whose drops list
 * includes a given puppet ID. Each rule carries a GUID id made in its constructor, and Copy does
 * not carry that id over.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class CombinationRule
{
    public CombinationRuleType changeType = CombinationRuleType.CHARACTER_CASTS_SPELL;
    public string ruleName = "RULE";

    public List<int> drops = new List<int>();
    public List<int> subjects = new List<int>();
    public int result;
    public int effect = 371;
    public string animationName = string.Empty;
    public bool destroyDroppedPuppet = true;
    public bool useSubjectType = false;
    public bool spawnEffect = true;
    public bool worksWhenParented = false; //If true, this rule will activate when the subject is parented inside the dropped puppet
    
    /// <summary>
    /// Private and not marked for serialization, so the constructor's GUID is its only source;
    /// Equals requires it to match.
    /// </summary>
    string id = string.Empty;
    public PuppetType subjectType = PuppetType.PROPS;
    
    public CombinationRule()
    {
        id = System.Guid.NewGuid().ToString();
    }

    /// <summary>
    /// Copies each setting field by field and appends " (COPY)" to the name. It keeps the new
    /// constructor's GUID, so the copy and its source differ in id and do not compare Equal.
    /// </summary>
    public CombinationRule Copy()
    {
        CombinationRule copyRule = new CombinationRule();

        copyRule.ruleName = ruleName + " (COPY)";
        copyRule.drops = drops.Clone();
        copyRule.subjects = subjects.Clone();
        copyRule.changeType = changeType;
        copyRule.result = result;
        copyRule.effect = effect;
        copyRule.animationName = animationName;
        copyRule.destroyDroppedPuppet = destroyDroppedPuppet;
        copyRule.useSubjectType = useSubjectType;
        copyRule.subjectType = subjectType;
        copyRule.spawnEffect = spawnEffect;
        copyRule.worksWhenParented = worksWhenParented;

        return copyRule;
    }

    public override bool Equals(System.Object obj)
    {

        // If parameter is null, return false.
        if (obj == null || GetType() != obj.GetType())
        {
            return false;
        }

        CombinationRule r = (CombinationRule)obj;
        // The id comparison comes first, so two distinct rules are equal only if they share an id,
        // which separate constructions do not give them.
        return (id == r.id && ruleName == r.ruleName && changeType == r.changeType &&
            result == r.result && animationName == r.animationName && destroyDroppedPuppet == r.destroyDroppedPuppet &&
            subjectType == r.subjectType && drops == r.drops && subjects == r.subjects
            && r.worksWhenParented == worksWhenParented);
    }

    public override int GetHashCode()
    {
        return base.GetHashCode();
    }

    public string GetID()
    {
        return id;
    }
}

[CreateAssetMenu(menuName = "CALVAVEX/Combination Rules File")]
public class CombinationRules : ScriptableObject
{
    [SerializeField]
    public List<CombinationRule> rules;

    /// <summary>
    /// Matches on drops only, never on subjects. An id that no rule drops gives an empty array.
    /// </summary>
    public CombinationRule[] GetRulesContainingPuppet(int id)
    {
        List<CombinationRule> combinationrules = new List<CombinationRule>();

        for(int i = 0; i < rules.Count; i++)
        {
            if (rules[i].drops.Contains(id))
            {
                combinationrules.Add(rules[i]);
            }
        }

        return combinationrules.ToArray();
    }
}
