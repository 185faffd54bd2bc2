/*
 * Fans calls out to a set of scr_panelGroup objects so that they act as one inventory. Activating,
 * deactivating, darkening and brightening are passed to every group, and puppet data and icons are
 * gathered into flat arrays in group order. The puppet count is taken once at Start and is not
 * refreshed afterwards.
 */
using System.Collections.Generic;
using UnityEngine;

public class scr_inventoryGroup : MonoBehaviour {
    public scr_panelGroup[] groups;

    int puppetCount;

    void Start () {
        // Counts every entry of the panels' puppet lists, null entries included, because the
        // groups copy those lists whole.
        puppetCount = GetPuppetData().Length;
    }

    public void Deactivate () {
        for (int i = 0; i < groups.Length; i++) {
            groups[i].DeactivatePanelGroup();
        }
    }

    public void Activate () {
        for (int i = 0; i < groups.Length; i++) {
            groups[i].ActivatePanelGroup();
        }
        scr_inventory.Instance.ChangeInventoryPuppets();
    }

    public PuppetData[] GetPuppetData () {
        List<PuppetData> data = new List<PuppetData>();

        for (int i = 0; i < groups.Length; i++) {
            data.AddRange(groups[i].GetPuppetData());
        }

        return data.ToArray();
    }

    public scr_panelItemIcon[] GetPuppetIcons () {
        List<scr_panelItemIcon> icons = new List<scr_panelItemIcon>();

        for (int i = 0; i < groups.Length; i++) {
            icons.AddRange(groups[i].GetPuppetIcons());
        }

        return icons.ToArray();
    }

    public int GetPuppetCount () {
        return puppetCount;
    }

    public void HideGroup () {
        gameObject.SetActive(false);
        
    }

    public void ShowGroup () {
        gameObject.SetActive(true);
        // The local-space default is switched on only around these ScaleFrom calls and put back
        // afterwards, so other tweens keep the global default.
        iTween.Defaults.isLocal = true;
        for (int i = 0; i < groups.Length; i++) {
            // Each group grows from zero x and y scale back to its current scale over 0.3 seconds.
            iTween.ScaleFrom(groups[i].gameObject, iTween.Hash("scale", new Vector3(0f, 0f, 1f), "time", 0.3f, "easetype", iTween.EaseType.easeOutBack));
        }
        iTween.Defaults.isLocal = false;
    }

    public void DarkenIcons () {
        for (int i = 0; i < groups.Length; i++) {
            groups[i].DarkenIcons();
        }
    }

    public void BrightenIcons () {
        for (int i = 0; i < groups.Length; i++) {
            groups[i].BrightenIcons();
        }
    }
}
