/*
 * Pages a sorted and filtered list of unassigned titan parts across InventoryPiece buttons taken
 * from the children of twoButtonsRoot. Init builds the buttons and fills slots, ShowPage draws one
 * page, and PrevPage and NextPage move currentPage and redraw. SwapPieces and ReAdd edit slots in
 * place, so the next ShowPage shows the change.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class InventoryPage : MonoBehaviour
{
	public InventoryPiece[] buttons;
	public int elementsPerPage = 13;
	public Transform twoButtonsRoot;
	public ISliderReceiver controller;
	public int fuseLimit = -1;
	int currentPage;
	public Button btnPrev, btnNext;

	public List<PlayerTitanPart> slots;

	void OnDestroy()
	{
		twoButtonsRoot = null;
		controller = null;
		
		CleanUpUtils.CleanUp(ref btnPrev);
		CleanUpUtils.CleanUp(ref btnNext);
		
		CleanUpUtils.CleanUp(ref slots);
		CleanUpUtils.CleanUp(ref buttons);
	}
	
	public void Init(List<PlayerTitanPart> parts, ISliderReceiver aController, int aFuseLimit, bool fuser, List<PlayerTitanPart> exclude)
	{
		twoButtonsRoot.parent.gameObject.SetActive(true);
		
		Transform t = twoButtonsRoot;
		List<InventoryPiece> temp = new List<InventoryPiece>();
		
		foreach(Transform child in t)
		{
			temp.Add(child.GetComponent<InventoryPiece>());
		}
		
		// The button set and the page size both come from twoButtonsRoot's children, so the
		// inspector value of elementsPerPage is replaced here.
		buttons = temp.ToArray();
		
		elementsPerPage = buttons.Length;
		
		foreach (InventoryPiece ip in buttons)
		{
			ip.OwnStart();
		}
		
		// Sorts the caller's own list, so the caller also sees the new order.
		SortInOrderTheParts(ref parts, fuser);
				
		controller = aController;
		currentPage = 0;
		fuseLimit = aFuseLimit;

		if (slots != null)
		{
			slots.Clear();
		}

		slots = new List<PlayerTitanPart>();

		// Only parts not attached to a titan and not in exclude become slots; a null exclude
		// filters nothing.
		foreach (PlayerTitanPart p in parts)
		{
			if (p.titan == null)
			{
				if (exclude == null || !exclude.Contains(p))
				{
					slots.Add(p);
				}
			}
		}
		
		if (TutorialManager.instance.active)
		{
			// In the tutorial the list shrinks to at most one body, two arms and one leg, taken in
			// sorted order.
			slots = GetOnlyPiecesToCreateOneTitan(slots);
		}
		
		ShowPage();
	}
	
	int ComparerPieces(PlayerTitanPart a, PlayerTitanPart b)
	{
		// Order is category descending, then class ascending, then rarity descending, then part
		// type ascending; the minus signs flip the first and third.
		int categorySorting = -a.titanPart.titanCategory.CompareTo(b.titanPart.titanCategory);
		
		if (categorySorting != 0)
		{
			return categorySorting;
		}
		
		int classSorting = a.titanPart.titanClass.CompareTo(b.titanPart.titanClass);
		
		if (classSorting != 0)
		{
			return classSorting;
		}
		
		int raritySorting = -a.rarity.CompareTo(b.rarity);
		
		if (raritySorting != 0)
		{
			return raritySorting;
		}
		
		return a.titanPart.partType.CompareTo(b.titanPart.partType);
	}
	
	void SortInOrderTheParts(ref List<PlayerTitanPart> parts, bool fuser)
	{
		//crecient order
		parts.Sort(ComparerPieces);
	
		if (fuser)
		{
			// The fuser view gets the exact opposite order.
			parts.Reverse();
		}
	}
	
	List<PlayerTitanPart> GetOnlyPiecesToCreateOneTitan(List<PlayerTitanPart> parts)
	{
		List<PlayerTitanPart> parsTemp = new List<PlayerTitanPart>();
		
		bool body = false, arm1 = false, arm2 = false, leg = false;
		
		foreach (PlayerTitanPart ptp in parts)
		{
			switch (ptp.titanPart.partType)
			{
			case TitanPartType.BODY:
				if (!body)
				{
					body = true;
					parsTemp.Add(ptp);
				}
				break;
			case TitanPartType.ARM:
				if (!arm1)
				{
					arm1 = true;
					parsTemp.Add(ptp);
				}
				else if (!arm2)
				{
					arm2 = true;
					parsTemp.Add(ptp);
				}
				break;
			case TitanPartType.LEGS:
				if (!leg)
				{
					leg = true;
					parsTemp.Add(ptp);
				}
				break;
			}
		}
		
		return parsTemp;
	}
	
	/// <summary>
	/// Example: with slots [A,B,C], SwapPieces(A,C) first clears C's slot, then puts C where A was,
	/// giving [C,B,null]; a null newPtp just empties A's slot.
	/// </summary>
	public void SwapPieces(PlayerTitanPart oldPtp, PlayerTitanPart newPtp)
	{
	    Debug.Log(oldPtp);
		if (slots.IndexOf(oldPtp) > -1)
		{
			int idx1 = slots.IndexOf(oldPtp);
			int idx2 = slots.IndexOf(newPtp);
			
			if (newPtp != null && slots.IndexOf(newPtp) > -1)
			{
				slots[slots.IndexOf(newPtp)] = null;
			}
			
			slots[slots.IndexOf(oldPtp)] = newPtp;
		}
	}
	
	public void ReAdd(PieceButtonController pbc)
	{
		// Writes the part straight back at slot index initIdx with no range check, so that index
		// must lie inside slots.
		slots[pbc.initIdx] = pbc.ptp;
	}
	
    public void ShowPage()
    {
		int i = 0;
        Debug.Log(slots.Count);
		// Button i shows slot i + currentPage * elementsPerPage and is given that absolute index;
		// leftover buttons get a null part and hide.
		for (i = 0; i < elementsPerPage && i + currentPage * elementsPerPage < slots.Count; i++)
		{
			PlayerTitanPart p = slots[i + currentPage * elementsPerPage];
			buttons[i].Init(p, controller, true, i + currentPage * elementsPerPage, fuseLimit);
		}
		
		for (; i < buttons.Length; i++)
		{
			buttons[i].Init(null, controller, true, -1, -1);
		}
		
		
		btnPrev.interactable = !(currentPage == 0);
		
		// The last page index is (Count-1)/elementsPerPage: with 13 per page, 13 slots give 0 and
		// 14 give 1; an empty list also gives 0 because integer division truncates toward zero.
		btnNext.interactable = currentPage < (slots.Count - 1) / elementsPerPage;
    }

    public void PrevPage()
    {
        currentPage -= 1;
        if (currentPage < 0)
        {
            currentPage = 0;
        }
		
		// Removes each child named abSign under the buttons before they are reused for another
		// page.
		CheckForDownloadingAssetAndKill();
		
        ShowPage();
    }

    public void NextPage()
    {
        currentPage += 1;
		
		CheckForDownloadingAssetAndKill();
		
        ShowPage();            
    }
	
	private void CheckForDownloadingAssetAndKill()
	{
		foreach(InventoryPiece ip in buttons)
		{
			var allUnderneathChildren = ip.transform.GetComponentsInChildren<Transform>();
	     
			foreach(Transform t in allUnderneathChildren)
			{
				if(t.name == "abSign")
				{
					Destroy(t.gameObject);
				}
			}
		}
	}
	
	/// <summary>
	/// Searches the current page, then each later page, then each earlier one, and returns the
	/// first button whose part matches; COUNT matches any part. The page is left where the match
	/// was found, or on the first page if none matched.
	/// </summary>
	public InventoryPiece GetFirstTitanPart(TitanPartType partType)
	{
        Debug.Log(buttons.Length);
		foreach (InventoryPiece ip in buttons)
		{
			Debug.Log(ip.ptp == null ? "No part" : ip.ptp.titanPart.partType.ToString());
			if (ip.ptp != null)
			{
			  if (ip.ptp.titanPart.partType == partType || partType == TitanPartType.COUNT)
			  {
				return ip;
			  }
		    }
		}
		
		while (btnNext.interactable == true)
		{
			NextPage();
			
			foreach (InventoryPiece ip in buttons)
			{
				Debug.Log(ip.ptp == null ? "No part" : ip.ptp.titanPart.partType.ToString());
				if (ip.ptp != null)
				{
				  if (ip.ptp.titanPart.partType == partType || partType == TitanPartType.COUNT)
				  {
					return ip;
				  }
			    }
			}
		}
		
		while (btnPrev.interactable == true)
		{
			PrevPage();
			
			foreach (InventoryPiece ip in buttons)
			{
				Debug.Log(ip.ptp == null ? "No part" : ip.ptp.titanPart.partType.ToString());
				if (ip.ptp != null)
				{
				  if (ip.ptp.titanPart.partType == partType || partType == TitanPartType.COUNT)
				  {
					return ip;
				  }
			    }
			}
		}
		
		return null;
	}
}
