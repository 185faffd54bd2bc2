using UnityEngine;

//A category of the multiplayer word list. A category with a DLC SKU belongs to a downloadable pack.
[System.Serializable]
public class MultiplayerCategory
{
    [SerializeField]
    private string name = string.Empty;
    [SerializeField]
    private int id = -1;
    [SerializeField]
    private string dlcSku = string.Empty;

    public int GetID()
    {
        return id;
    }

    public string GetName()
    {
        return name;
    }

    public bool HaveDlcSku()
    {
        return !string.IsNullOrEmpty(dlcSku);
    }
}
