/*
 * Fills the crafting help panel with four tables: titan categories, rarities, pilots and artifact
 * rarities. Each row is a UIForgeHelpSlot that marks which of the three tiers can drop it. Init
 * highlights the header for the chosen tier and rebuilds all four tables.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIForgeHelpPanel : MonoBehaviour {
    public GameObject tableCategory;
    public GameObject tableRarity;
    public GameObject tablePilot;
    public GameObject tableArtifact;

    public GameObject slotPrefab;

    public Image[] headers;

    void OnDestroy()
    {
        tableCategory= null;
	    tableRarity= null;
	    tablePilot= null;
	    tableArtifact= null;
	    slotPrefab= null;
        CleanUpUtils.CleanUp(ref headers);
    }

    public void Init(int forgeType)
    {


		// Only forgeType 1, 2 or 3 enables a header; any other value leaves all three hidden.
		headers[0].enabled = (forgeType == 1) ? true : false;
		headers[1].enabled = (forgeType == 2) ? true : false;
		headers[2].enabled = (forgeType == 3) ? true : false;

        SetCategory();
        SetRarity();
        SetPilot();
        SetArtifact();
    }

    public void SetCategory()
    {
        // Old rows are removed before the new ones are added. Destroy is deferred to the end of
        // the frame, so for that frame the old and new rows exist together.
        foreach (Transform child in tableCategory.transform)
        {
            Destroy(child.gameObject);
        }

        // Three category rows, one for each of the enum values 0 to 2.
        for (int i = 0; i < 3; i++)
        {
            TitanCategory cat = (TitanCategory)i;
            GameObject slot = AddRow(tableCategory);
            slot.GetComponent<UIForgeHelpSlot>().InitQuality(cat);
        }
    }

    public void SetRarity()
    {
        foreach (Transform child in tableRarity.transform)
        {
            Destroy(child.gameObject);
        }

        for (int i = 0; i < 6; i++)
        {
            TitanSubCategory subCat = (TitanSubCategory)i;
            GameObject slot = AddRow(tableRarity);
            slot.GetComponent<UIForgeHelpSlot>().InitRarity(subCat);
        }
    }

    public void SetPilot()
    {
        foreach (Transform child in tablePilot.transform)
        {
            Destroy(child.gameObject);
        }

        // One row per pilot key in the game data, in dictionary order.
        foreach (string pilot in GameDataManager.Instance.pilots.Keys)
        {
            GameObject slot = AddRow(tablePilot);
            slot.GetComponent<UIForgeHelpSlot>().InitPilot(pilot);
        }
    }

    public void SetArtifact()
    {
        foreach (Transform child in tableArtifact.transform)
        {
            Destroy(child.gameObject);
        }

        // Six artifact rows, for the values 0 to 5 inclusive.
        for (int i = 0; i <= 5; i++)
        {
            ArtifactRarity rarity = (ArtifactRarity)i;
            GameObject slot = AddRow(tableArtifact);
            slot.GetComponent<UIForgeHelpSlot>().InitArtifact(rarity);
        }
    }

    public GameObject AddRow(GameObject table)
    {
        GameObject go = ObjectsInstantiator.LoadObject(slotPrefab);
        go.transform.SetParent(table.transform);
        // SetParent keeps the world transform by default, so scale, position and rotation are
        // reset to sit neutrally inside the table.
        go.transform.localScale = Vector3.one;
        go.transform.localPosition = Vector2.zero;
        go.transform.localRotation = Quaternion.identity;

        return go;
    }
}
