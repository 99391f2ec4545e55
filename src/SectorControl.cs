/*
 * Shows this sector's one-based number and the last sector in the map's sector label.
 */
using UnityEngine;

public class SectorControl: MonoBehaviour
{
    public int id;

    public void Init()
    {
        SingleMapController.instance.sectorNumberText.text = LocalizationManager.Instance.GetText("tid_pve_sector") + " " + (id + 1) + "/" + SingleMapController.instance.lastSector;
    }
}
