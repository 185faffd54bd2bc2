/*
 * Maps tag names to array indices as a ScriptableObject, with the array starting at twelve slots.
 */
using UnityEngine;

[CreateAssetMenu(menuName ="CALVAVEX/Puppets/Tags")]
public class PuppetTags : ScriptableObject {

    const int MAX_TAGS = 12;

    public string[] tags = new string[MAX_TAGS];	

    public string GetName(int index)
    {
        if(index<0 || index >= tags.Length)
        {
            return "INVALID_TAG_INDEX";
        }
        return tags[index];
    }

    public int GetIndex(string name)
    {
        for(int i=0;i<tags.Length; i++)
        {
            if (tags[i] == name)
                return i;
        }
        // Returns -1 when no name matches; when names are duplicated, the first index wins.
        return -1;
    }
}
