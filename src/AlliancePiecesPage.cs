/*
 * Fills one page of piece slots from the pieces that have no titan, starting at startIndex, and
 * forwards slot presses to PopupResourcesModule.
 */
using UnityEngine;
using System.Collections.Generic;

public class AlliancePiecesPage : MonoBehaviour
{
	public AlliancePiecesSlot[] slots;

	private PopupResourcesModule controller;

	private List<KeyValuePair<string, PlayerTitanPart>> piecesInList;

	void OnDestroy()
	{
		controller = null;
		CleanUpUtils.CleanUpSimple(ref piecesInList);
		CleanUpUtils.CleanUp(ref slots);
	}

	public void Init(ObmelorDictionary<string, PlayerTitanPart> pieces, PopupResourcesModule aController, int buildingLevel, int startIndex = 0)
	{
		controller = aController;
		piecesInList = new List<KeyValuePair<string, PlayerTitanPart>>();
		foreach (KeyValuePair<string, PlayerTitanPart> pair in pieces)
		{
			if (pair.Value.titan == null)
				piecesInList.Add(pair);
		}

		int i = startIndex;
		foreach (AlliancePiecesSlot slot in slots)
		{
			// Slots past the list's end get an empty entry and show nothing; e.g. 3 free pieces,
			// startIndex 2 and 4 slots give the first slot piece 2 and leave the rest empty.
			if (piecesInList.Count > i)
			{
				slot.Init(piecesInList[i], this, buildingLevel, true);
			}
			else
			{
				// set is false here, so the slot keeps its earlier building level.
				slot.Init(new KeyValuePair<string, PlayerTitanPart>("0", null), this, 1, false);
			}
			i++;
		}
	}

	public bool PiecePressed(KeyValuePair<string, PlayerTitanPart> aPtp, AlliancePiecesSlot slot)
	{
		return controller.RightPagePiecePressed(aPtp, slot);
	}
}
