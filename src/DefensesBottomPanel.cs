/*
 * Keeps the bottom panel's turret and titan tallies in step with what is on the grid. Awake
 * publishes a static instance and gathers the icon controls from the Scroll/Mask/Grid children.
 * Init fills the icons from the allowance dictionary and sets both caps. UpdateTurretsNumber and
 * UpdateTitansNumber recount what already stands on grid layer 0, while AddDefense, RemoveDefense,
 * AddTitan and RemoveTitan change the counts one at a time as items are picked up or placed. The
 * turret total is checked against turrets per slot times slot count, and reaching the titan cap
 * disables the deploy button on DefenseEditorManager.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class DefensesBottomPanel : MonoBehaviour 
{
    public GameObject deployTitanTextObj;

    public DefenseIconControl titanButtonControl;
    public Text titansTotalText;
    public Text maxTitansText;

    public Text totalText;

    public DefenseIconControl[] iconsControls;

    private int _availableTurrets;
    private int _turretsTotal;

    private int _maxTitans;
    private int _availableTitans;

    /// <summary>
    /// Despite its name this counts placed turrets: placing one raises it and taking one back
    /// lowers it. Every write redraws the "placed/total" text.
    /// </summary>
    private int _availableDefensesTotal
    {
        get
        {
            return _availableTurrets;
        }
        set
        {
            _availableTurrets = value;
            totalText.text = _availableTurrets.ToString() + "/" + _turretsTotal.ToString();
        }
    }

    /// <summary>
    /// Titans placed, shown as "placed/max"; every write redraws the text.
    /// </summary>
    private int _availableTitansTotal
    {
        get
        {
            return _availableTitans;
        }
        set
        {
            _availableTitans = value;
            titansTotalText.text = _availableTitans.ToString() + "/" + _maxTitans.ToString();
        }
    }

    public static DefensesBottomPanel instance;

    private void OnDestroy()
    {
        deployTitanTextObj = null;
        titanButtonControl = null;
        titansTotalText = null;
        maxTitansText = null;

        totalText = null;
        CleanUpUtils.CleanUp(ref iconsControls);

        if (instance == this)
        {
            instance = null;
        }
    }

    private void Awake()
    {
        instance = this;

        // The array size caps the icon count; ApplyIconControls fills it in child order, and slots
        // past the child count stay null.
        iconsControls = new DefenseIconControl[12];

        ApplyIconControls();
    }

    void ApplyIconControls()
    {
        int i = 0;
        foreach (Transform child in this.transform.Find("Scroll").Find("Mask").Find("Grid"))
        {
            iconsControls[i] =  child.GetComponent<DefenseIconControl>();
            i++;
        }
    }

    /// <summary>
    /// Shows one icon per dictionary entry, in dictionary order, then hides the rest. The turret
    /// cap is turretsPerSlotValue times the number of slots, and the slot values themselves are not
    /// read: 3 slots at 4 turrets each give a cap of 12.
    /// </summary>
    public void Init(ObmelorDictionary<string, int> defenses, int[] slotsValue, int turretsPerSlotValue, int maxTitansValue)
    {
        _maxTitans = maxTitansValue;
        // The titan text shows max/max until a recount or a change lowers it.
        _availableTitansTotal = _maxTitans;
        _turretsTotal = 0;

        int i = 0;
        foreach (KeyValuePair<string, int> pair in defenses)
        {
            iconsControls[i].gameObject.SetActive(true);
            iconsControls[i].Init(pair.Key, pair.Value);
            i++;
        }

        // The titan button's Init ignores these arguments and only shows the completed titan
        // count.
        titanButtonControl.Init("null", 0);

        for (; i < iconsControls.Length; i++)
        {
            // Null entries are array slots beyond the number of grid children.
            if (iconsControls[i] == null)
                continue;

            iconsControls[i].gameObject.SetActive(false);
        }

        foreach (int slot in slotsValue)
        {
            _turretsTotal += turretsPerSlotValue;
        }
    }

    /// <summary>
    /// Recounts turrets on grid layer 0 over x 0 to 29 and every height. It skips cells with ID 0
    /// or 777 and objects named like "Grid", and each turret found raises the placed total. The
    /// per-name tallies are then subtracted from the matching icons: two cells holding the same
    /// turret lower its icon by 2. When initial is true, each turret also takes one from the slot
    /// capacity of its row y through the active editor manager.
    /// </summary>
    public void UpdateTurretsNumber(bool initial = true)
    {
        _availableDefensesTotal = 0;
        ObmelorDictionary<string, int> afterInitDefenses = new ObmelorDictionary<string, int>();

        for (int x = 0; x < 30; x++)
        {
            for (int y = 0; y < GridControl.WORLD_HEIGHT; y++)
            {
                if (GridControl.instance.gridIDs[0, x, y] != 777 && GridControl.instance.gridIDs[0, x, y] != 0 &&
                    GridControl.instance.gridGameObjects[0, x, y] != null && !GridControl.instance.gridGameObjects[0, x, y].name.Contains("Grid"))
                {
					string turretName = DefenseEditorManager.getDefenseNameBasedOnID(GridControl.instance.gridIDs[0,x,y]);
					
					// IDs that map to no turret name are skipped and not counted.
					if (turretName == string.Empty)
						continue;

                    _availableDefensesTotal++;

                    if (afterInitDefenses.ContainsKey(turretName))
                    {
						afterInitDefenses[turretName]++;
                    }
                    else
                    {
                        afterInitDefenses.Add(turretName, 1);
                    }

                    if(initial)
                    {
                        if (DefenseEditorManager.instance != null)
                         {
                             DefenseEditorManager.instance.UpdateSlots(y, -1);
                         }
                         else
                         {
                             AllianceDefenseEditorManager.instance.UpdateSlots(y, -1);
                         }
                    }

                }
            }
        }

        // Only the first icon with a matching name is changed; names with no icon are ignored.
        foreach (KeyValuePair<string, int> afterInitDefense in afterInitDefenses)
        {
            foreach (DefenseIconControl icon in iconsControls)
            {
                if (icon != null && icon.defenseName == afterInitDefense.Key)
                {
                    icon.number -= afterInitDefense.Value;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Counts titans on layer 0 with the same cell filter, using the titan reference on each
    /// object's ObjectID; reaching the cap disables the deploy button.
    /// </summary>
    public void UpdateTitansNumber(bool initial = true)
    {
        _availableTitansTotal = 0;

        for (int x = 0; x < 30; x++)
        {
            for (int y = 0; y < GridControl.WORLD_HEIGHT; y++)
            {
                if (GridControl.instance.gridIDs[0, x, y] != 777 && GridControl.instance.gridIDs[0, x, y] != 0 &&
                    GridControl.instance.gridGameObjects[0, x, y] != null && !GridControl.instance.gridGameObjects[0, x, y].name.Contains("Grid"))
                {
                    Titan titan = GridControl.instance.gridGameObjects[0, x, y].GetComponent<ObjectID>().titanClass;
                    if(titan != null)
                    {
                        _availableTitansTotal++;

                        if (_availableTitansTotal >= _maxTitans)
                        {
                            DefenseEditorManager.instance.btnDeployTitan.interactable = false;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Called when a turret comes back off the grid: its icon's count rises and the placed total
    /// falls. An empty name does nothing, and only the first matching icon changes.
    /// </summary>
    public void AddDefense(string defenseName)
    {
        if (string.IsNullOrEmpty(defenseName))
        {
            return;
        }

        foreach (DefenseIconControl control in iconsControls)
        {
            if (control != null && control.defenseName == defenseName)
            {
                control.number++;
                _availableDefensesTotal--;
                break;
            }
        }
    }

    /// <summary>
    /// Removes the defense.
    /// </summary>
    /// <returns><c>true</c>, if defense was removed, <c>false</c> otherwise.</returns>
    /// <param name="defenseName">Defense name.</param>
    public bool RemoveDefense(string defenseName)
    {
        // An empty name counts as success without changing any count.
        if (string.IsNullOrEmpty(defenseName))
        {
            return true;
        }

        // Placing is refused once the placed total has reached the cap set in Init.
        if (_availableDefensesTotal >= _turretsTotal)
        {
            return false;
        }

        foreach (DefenseIconControl control in iconsControls)
        {
            // Takes one from the first icon with this name that still has stock; placing the last
            // one cancels the icon's selection, which ends deploying. If no such icon exists,
            // false is returned.
            if (control != null && control.defenseName == defenseName && control.number > 0)
            {
                control.number--;
                _availableDefensesTotal++;

				if(control.number == 0)
				{
                control.CancelAction();
				}
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Reverses a titan placement: it lowers the placed count, enables deploy again, clears the
    /// titan's defender flag (and its alliance flag in the alliance editor) and removes it from the
    /// manager's defending list.
    /// </summary>
    public void AddTitan(Titan t)
    {
        _availableTitansTotal--;
        DefenseEditorManager.instance.btnDeployTitan.interactable = true;

        t.defender = false;

        DefenseEditorManager.instance.defendingTitans.Remove(t);

        if(GridControl.instance.isAllianceEditor)
        {
            t.defenderAlliance = false;
        }
    }

    /// <summary>
    /// Reserves a titan slot. It returns false when the cap is already reached; otherwise the count
    /// rises, and deploy is disabled if that fills the cap. With max 3 and two placed, it returns
    /// true, the count becomes 3 and the button turns off.
    /// </summary>
    public bool RemoveTitan(Titan t)
    {
        if(_availableTitansTotal >= _maxTitans)
        {
            DefenseEditorManager.instance.btnDeployTitan.interactable = false;

            return false;
        }
        else
        {
            _availableTitansTotal++;
            if (_availableTitansTotal >= _maxTitans)
            {
                DefenseEditorManager.instance.btnDeployTitan.interactable = false;
            }
            return true;
        }
    }
}
