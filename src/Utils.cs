/*
 * Collects static helpers that the game's screens call directly. Several time formatters share one
 * SecondsConverter: each call converts the seconds, appends the units it wants and reads the
 * result. Text lookups match enum names without regard to case and return a COUNT member when
 * nothing matches. Star, experience-bar and floating-effect helpers work on UI objects the caller
 * passes in. An unfinished PvP result is written to PlayerPrefs under "stored_pvp" by
 * StorePVPInfo; CheckStoredPVP later replays it as a loss and deletes the key. Robot prefab paths
 * are built from class, category, modification and rank, and loading falls back from the
 * rank-specific prefab to rank 1.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using BasicUI.Animation;
using BasicUI.Components;
using SimpleJSON;
using UnityEngine.UI;
using System.IO;

/// <summary>
/// Holds no per-call state apart from the shared converter, so every method can be called from
/// anywhere without setup.
/// </summary>
public static class Utils
{
    /// <summary>
    /// Every SecondsTo method runs Convert, then some Add calls, then Result on this one instance,
    /// so two formatting calls must never interleave.
    /// </summary>
    private static readonly SecondsConverter _secondsConverter = new SecondsConverter();

    public static bool isTestVersion()
    {
        return Testers.Test;
    }

    /// <summary>
    /// Turns a hex string, with dashes allowed, into Base64 and then swaps '+' for '.', '/' for '_'
    /// and '=' for '-'. For example "0A-ff" becomes "0aff", then bytes 0x0A 0xFF, then "Cv8=", and
    /// is returned as "Cv8-".
    /// </summary>
    public static string ConvertHexStringToBase64(string hexString)
    {
        //Clean up the string
        hexString = hexString.Replace("-", "").ToLower();

        //Check for malformed input
        if (hexString.Length % 2 > 0) throw new FormatException("Input string was not in a correct format.");
        // The length check above rejects odd digit counts; this one rejects any character outside
        // 0-9 and a-f after lowering, so byte.Parse below only ever sees valid pairs.
        if (Regex.Match(hexString, "[^a-f0-9]").Success) throw new FormatException("Input string was not in a correct format.");

        byte[] bytes = new byte[hexString.Length / 2];

        // Each pair of hex digits fills one byte, so the byte index is i / 2.
        for (int i = 0; i < hexString.Length; i += 2)
            bytes[i / 2] = byte.Parse(hexString.Substring(i, 2), System.Globalization.NumberStyles.HexNumber);

        string s = System.Convert.ToBase64String(bytes);

        s = s.Replace("+", ".");
        s = s.Replace("/", "_");
        s = s.Replace("=", "-");

        return s;
    }

    /// <summary>
    /// Returns the connection manager's device identifier rather than generating a new value.
    /// </summary>
    public static string GenerateUID()
    {
        return ConnectionManager.DeviceIdentifier;
    }

    public static int GetTimestamp()
    {
        return CustomTime.GetTimestamp();
    }

    public static double GetTimestampDouble()
    {
        return CustomTime.GetTimestampDouble();
    }

    /// <summary>
    /// Returns how far the span from initTs to initTs + duration has progressed, and can also write
    /// the time left to a label. With initTs 1000, duration 100 and a current time of 1050 it
    /// returns 0.5 and the label shows 50 seconds. The value is not clamped: before the start it is
    /// negative, after the end it is above 1, and a duration of zero gives a non-finite float.
    /// </summary>
    public static float GetProgressBarValue(int initTs, int duration, Text label = null)
    {
        int currentTs = GetTimestamp();
        int distance = currentTs - initTs;
        if (label != null)
        {
            // Remaining time is the end timestamp minus now; past the end this is negative and is
            // passed on as is.
            label.text = SecondsToDHMS(initTs + duration - currentTs);
        }

        return ((float)distance / (float)duration);
    }

    /// <summary>
    /// Always appends seconds. It appends days and hours only when they are non-zero, and minutes
    /// when either hours or minutes are non-zero.
    /// </summary>
    public static string SecondsToDHMS(int t)
    {
        _secondsConverter.Convert(t);

        // Add the different time units to the string builder

        if (_secondsConverter.days > 0)
        {
            _secondsConverter.AddDays();
        }

        if (_secondsConverter.hours > 0)
        {
            _secondsConverter.AddHours();
        }

        // When days are set but hours and minutes are both zero, minutes are left out entirely.
        if (_secondsConverter.hours > 0 ||
            _secondsConverter.minutes > 0)
        {
            _secondsConverter.AddMinutes();
        }

        _secondsConverter.AddSeconds();

        // Return the result.

        return _secondsConverter.Result();
    }

    /// <summary>
    /// Same unit rules as SecondsToDHMS, except that seconds are dropped whenever a day count is
    /// present, which keeps long countdowns short.
    /// </summary>
    public static string SecondsToTimer(int t)
    {
        _secondsConverter.Convert(t);

        // Add the different time units to the string builder

        if (_secondsConverter.days > 0)
        {
            _secondsConverter.AddDays();
        }

        if (_secondsConverter.hours > 0)
        {
            _secondsConverter.AddHours();
        }

        if (_secondsConverter.hours > 0 ||
            _secondsConverter.minutes > 0)
        {
            _secondsConverter.AddMinutes();
        }

        if (_secondsConverter.days == 0)
        {
            _secondsConverter.AddSeconds();
        }
        
        // Return the result.

        return _secondsConverter.Result();
    }

	/// <summary>
	/// Shows only the largest non-zero unit, checked from days down to seconds. An input that
	/// converts to all zeros falls through to a seconds-only result.
	/// </summary>
	public static string SecondsToTimerChat (int t)
	{
		_secondsConverter.Convert(t);
		if (_secondsConverter.days > 0) {
			_secondsConverter.AddDays ();
		}
		else if (_secondsConverter.hours > 0) {
			_secondsConverter.AddHours ();
		}
		else if (_secondsConverter.minutes > 0) {
			_secondsConverter.AddMinutes ();
		}
		else {
			_secondsConverter.AddSeconds ();
		}
		return _secondsConverter.Result ();
	}
		
    /// <summary>
    /// The star count is the category's underlying enum value plus one, so a member with value 0
    /// gets one star.
    /// </summary>
    public static int GetNumStarsByCategory(TitanCategory cat)
    {
        return (int)cat + 1;
    }

    /// <summary>
    /// Turns on the first numStars children and turns off every remaining child, then shows the
    /// parent. The parent must have at least numStars children, or GetChild throws.
    /// </summary>
    public static void SetStarsByCategory(GameObject parentObject, TitanCategory cat)
    {
        int numStars = GetNumStarsByCategory(cat);
        int i=0;
        // The index i carries over from this loop into the next one, so the two loops together
        // touch every child exactly once.
        for(; i < numStars; i++)
        {
            parentObject.transform.GetChild(i).gameObject.SetActive(true);
        }

        for(; i < parentObject.transform.childCount; i++)
        {
            parentObject.transform.GetChild(i).gameObject.SetActive(false);
        }

        parentObject.SetActive(true);
    }
    
    /// <summary>
    /// Reparenting comes first because SetParent keeps the world position and so changes the local
    /// values. Assigning the local values afterwards puts destiny exactly where origin sits under
    /// the same parent.
    /// </summary>
    public static void CopyTransform(Transform origin, Transform destiny)
    {
        destiny.SetParent(origin.parent);
        destiny.localPosition = origin.localPosition;
        destiny.localScale = origin.localScale;
        destiny.localRotation = origin.localRotation;
    }
    
    /// <summary>
    /// Copies world position and rotation, but only the local scale. Under parents with different
    /// scales, the resulting size can differ.
    /// </summary>
    public static void CopyWorldTransform(Transform origin, Transform destiny)
    {
        destiny.position = origin.position;
        destiny.localScale = origin.localScale;
        destiny.rotation = origin.rotation;
    }
    
    /// <summary>
    /// Matching ignores case and accepts both "ranged" and "range". Any other text gives the
    /// TitanClass.COUNT sentinel. A null string throws when ToLower is called.
    /// </summary>
    public static TitanClass GetClassByString(string c)
    {
        if(c.ToLower() == "tank") return TitanClass.TANK;
        if(c.ToLower() == "support") return TitanClass.SUPPORT;
        if(c.ToLower() == "healer") return TitanClass.HEALER;
        if(c.ToLower() == "ranged" || c.ToLower() == "range") return TitanClass.RANGED;

        return TitanClass.COUNT;
    }
    
    /// <summary>
    /// Compares every enum member's name with c, ignoring case, and returns
    /// TitanPartModification.COUNT when none match.
    /// </summary>
    public static TitanPartModification GetModificationByString(string c)
    {
        foreach(TitanPartModification cat in (TitanPartModification[])Enum.GetValues(typeof(TitanPartModification)))
        {
            if(cat.ToString().ToLower() == c.ToLower())
                return cat;
        }

        return TitanPartModification.COUNT;
    }
    
    /// <summary>
    /// Only the text before the first underscore is matched, so "pro_epic" resolves to PRO and the
    /// subcategory part is ignored. Text without an underscore is matched whole.
    /// </summary>
    public static TitanCategory GetCategoryByString(string c)
    {
        //when calling this method send "category_subcategory"
        var mergedString = c.Split('_');

        foreach(TitanCategory cat in (TitanCategory[])Enum.GetValues(typeof(TitanCategory)))
        {
            if(cat.ToString().ToLower() == mergedString[0].ToLower())
                return cat;
        }

        return TitanCategory.COUNT;
    }
    
    /// <summary>
    /// Works like the other enum lookups: names are compared without regard to case, and COUNT
    /// means no match.
    /// </summary>
    public static TitanSubCategory GetSubCategoryByString(string c)
    {
        foreach(TitanSubCategory cat in (TitanSubCategory[])Enum.GetValues(typeof(TitanSubCategory)))
        {
            if(cat.ToString().ToLower() == c.ToLower())
                return cat;
        }

        return TitanSubCategory.COUNT;
    }
    
    /// <summary>
    /// Only the exact words "body", "legs" and "arm", in any case, are recognised. Arm names with
    /// an attack suffix give COUNT here and need the two-out overload.
    /// </summary>
    public static TitanPartType GetBodyPartByString(string c)
    {
        if(c.ToLower() == "body") return TitanPartType.BODY;
        if(c.ToLower() == "legs") return TitanPartType.LEGS;
        if(c.ToLower() == "arm") return TitanPartType.ARM;
        
        return TitanPartType.COUNT;
    }

    /// <summary>
    /// Both outputs start at COUNT and stay there for any text not listed. Body and legs carry
    /// AttackType.NONE, while arms must include "_melee", "_range" or "_ranged". A bare "arm" is
    /// not recognised by this overload.
    /// </summary>
    public static void GetBodyPartByString(string c, out TitanPartType nTitanPartType, out AttackType nAttackType)
    {
        nTitanPartType = TitanPartType.COUNT;
        nAttackType = AttackType.COUNT;
        
        if(c.ToLower() == "body")
        {
            nTitanPartType = TitanPartType.BODY;
            nAttackType = AttackType.NONE;
            return;
        }
        
        if(c.ToLower() == "legs")
        {
            nTitanPartType = TitanPartType.LEGS;
            nAttackType = AttackType.NONE;
            return;
        }
        
        if(c.ToLower() == "arm_melee")
        {
            nTitanPartType = TitanPartType.ARM;
            nAttackType = AttackType.MELEE;
            return;
        }
    
        if(c.ToLower() == "arm_range" || c.ToLower() == "arm_ranged")
        {
            nTitanPartType = TitanPartType.ARM;
            nAttackType = AttackType.RANGED;
            return;
        }
    }
    
    /// <summary>
    /// Only "melee" and "ranged" are accepted, in any case. "range" is not an alias here, unlike in
    /// GetClassByString, and unknown text gives AttackType.COUNT.
    /// </summary>
    public static AttackType GetAttackTypeByString(string c)
    {
        if(c.ToLower() == "melee") return AttackType.MELEE;
        if(c.ToLower() == "ranged") return AttackType.RANGED;

        return AttackType.COUNT;
    }

    /// <summary>
    /// Measures real time since startup, so the wait is not stretched or paused by Time.timeScale.
    /// It yields one frame per check, so the wait ends on the first frame at or after the deadline.
    /// </summary>
    public static IEnumerator WaitForRealSeconds(float time)
    {
        float start = Time.realtimeSinceStartup;
        while (Time.realtimeSinceStartup < start + time)
        {
            yield return null;
        }
    }
    
    /// <summary>
    /// Fills the star row from the robot's own CategoryStars result: full-star sprites first, then
    /// one half star if halfStars is exactly 1, and every remaining child is hidden. The object
    /// needs at least fullStars plus halfStars children.
    /// </summary>
    public static void SetTitanStars(GameObject obj, Titan t)
    {
        int fullStars = 0, halfStars = 0;
        t.CategoryStars(out fullStars, out halfStars);
        int i = 0;
        for(; i < fullStars; i++)
        {
            obj.transform.GetChild(i).gameObject.SetActive(true);
            obj.transform.GetChild(i).GetComponent<Image>().sprite = SharedImagesManagerEx.Instance.GetFullStarSprite();
        }
        
        if(halfStars == 1)
        {
            obj.transform.GetChild(i).gameObject.SetActive(true);
            obj.transform.GetChild(i).GetComponent<Image>().sprite = SharedImagesManagerEx.Instance.GetHalfStarSprite();
            i++;
        }
        
        for(; i < obj.transform.childCount; i++)
        {
            obj.transform.GetChild(i).gameObject.SetActive(false);
        }
    }
    
    /// <summary>
    /// Copies the shared "tassembling.png" photo in persistent data to a per-robot file named from
    /// "t" plus the uid, overwriting any older copy. If the source is missing, nothing happens, and
    /// copy errors are only logged.
    /// </summary>
    public static void CopyPhoto(Titan t)
    {
        if(File.Exists(Application.persistentDataPath+"/tassembling.png"))
        {
            try
            {
                File.Copy(Application.persistentDataPath+"/tassembling.png", Application.persistentDataPath+"/t"+t.uid+".png", true);
            } catch (Exception ex)
            {
                Debug.Log(ex.Message);
            }
        }
    }
    
    /// <summary>
    /// Loads an image file into a sprite, with its pivot at the centre of a 512 by 512 rect. If the
    /// file is missing, or reading or sprite creation throws, it returns the default portrait for
    /// titanClass instead. That fallback is the only use of titanClass.
    /// </summary>
    public static Sprite LoadPhoto(string uri, int titanClass)
    {
        if(File.Exists(uri))
        {
            try
            {
                var tex = new Texture2D(512, 512, TextureFormat.RGBA32,false);
                // LoadImage resizes the texture to the decoded image, so the 512 by 512 size given
                // above is only a starting value.
                tex.LoadImage(File.ReadAllBytes(uri));
                
                return Sprite.Create(tex,new Rect(0,0, 512, 512), new Vector2(1f,1f)*0.5f);
            } catch (Exception ex)
            {
                Debug.Log(ex.Message);
            }
        }

        return SharedImagesManagerEx.Instance.GetDefaultPortrait(titanClass);
    }
    
    /// <summary>
    /// Ignores both arguments and returns the comparison of two independent random draws from 0 to
    /// 9. Each call can therefore give -1, 0 or 1 for the same pair.
    /// </summary>
    public static int CompareRandomInts(int a, int b)
    {
        return UnityEngine.Random.Range(0,10).CompareTo(UnityEngine.Random.Range(0,10));
    }

    /// <summary>
    /// Same random comparison as CompareRandomInts, with a signature that fits GameObject lists.
    /// </summary>
    public static int CompareRandomObjects(GameObject a, GameObject b)
    {
        return UnityEngine.Random.Range(0,10).CompareTo(UnityEngine.Random.Range(0,10));
    }
    
    /// <summary>
    /// Maps each class to a colour constant. HEALER returns the same SupportColor as SUPPORT, and
    /// any other value, COUNT included, falls through to white.
    /// </summary>
    public static Color GetColorByClass(TitanClass tc)
    {
        switch(tc)
        {
            default:
            break;
        
            case TitanClass.TANK:
                return Constants.TankColor;
            
            case TitanClass.SUPPORT:
                return Constants.SupportColor;
            
            case TitanClass.RANGED:
                return Constants.RangedColor;

            case TitanClass.HEALER:
                return Constants.SupportColor;
        }

        return Color.white;
    }

    /// <summary>
    /// Finds the level and XP range for a rank. Level caps come from the "const" keys rank_1_max to
    /// rank_4_max, and XP totals come from "level2xp", keyed by the level minus one as a string. If
    /// rank_1_max is 10 and rank_2_max is 20, rank 2 gives minLevel 11, maxLevel 20, minXP
    /// level2xp["10"] and maxXP level2xp["19"]. Rank 1 always starts at level 1 with 0 XP.
    /// </summary>
    public static void GetRankXP(int rank, out int minLevel, out int maxLevel, out float minXP, out float maxXP)
    {
        ObmelorDictionary<int, int> obj = new ObmelorDictionary<int, int>();
        // The map is rebuilt from the game data on every call. Only the four rank keys are kept,
        // so ranks 1 to 4 are the only ones with an entry.
        foreach (KeyValuePair<string, JSONNode> keyValuePair in GameDataManager.Instance.objFuse["const"].AsObject)
        {
            switch (keyValuePair.Key)
            {
                case "rank_1_max":
                    obj.Add(1, keyValuePair.Value.AsInt);
                    break;
                case "rank_2_max":
                    obj.Add(2, keyValuePair.Value.AsInt);
                    break;
                case "rank_3_max":
                    obj.Add(3, keyValuePair.Value.AsInt);
                    break;
                case "rank_4_max":
                    obj.Add(4, keyValuePair.Value.AsInt);
                    break;
            }
        }

        minLevel = rank == 1 ? 1 : obj[rank - 1] + 1;

        maxLevel = obj[rank];

        minXP = rank == 1 ? 0f : GameDataManager.Instance.objFuse["level2xp"].AsObject[(minLevel-1).ToString()].AsFloat;

        maxXP = GameDataManager.Instance.objFuse["level2xp"].AsObject[(maxLevel-1).ToString()].AsFloat;
    }

    /// <summary>
    /// The enum name is lowered but key is not, so key must already be lowercase to match.
    /// Otherwise COUNT is returned.
    /// </summary>
    public static BuildingType GetBuildingTypeByName(string key)
    {
        foreach (BuildingType item in (BuildingType[]) Enum.GetValues(typeof (BuildingType)))
        {
            if (item.ToString().ToLower() == key)
            {
                return item;
            }
        }
        return BuildingType.COUNT;
    }

    /// <summary>
    /// Spawns the floating-text prefab under origin at the world point pos. Scale and rotation are
    /// reset after reparenting, so the text is not skewed by the parent's transform.
    /// </summary>
    public static void CreateFloatingText(RectTransform origin, Vector3 pos, string t, Color c)
    {
        GameObject obj = ObjectsInstantiator.LoadObject(SharedImagesManagerEx.Instance.floatingText);
        obj.GetComponent<RectTransform>().SetParent(origin);
        obj.GetComponent<RectTransform>().position = pos;
        obj.GetComponent<RectTransform>().localScale = Vector3.one;
        obj.GetComponent<RectTransform>().localRotation = Quaternion.identity;
        
        obj.GetComponent<UIFloatingText>().Init(t, c);
    }

    /// <summary>
    /// Waits one frame, then calls connectedCallback.
    /// </summary>
    public static IEnumerator CheckConnection(Action connectedCallback, Action notConnectedCallback)
    {
        yield return null;

        connectedCallback.Invoke();
    }

    /// <summary>
    /// Behaves the same as CheckConnection: one frame's wait, then connectedCallback.
    /// </summary>
    public static IEnumerator CheckConnection02(Action connectedCallback, Action notConnectedCallback)
    {
        yield return null;

        connectedCallback.Invoke();
    }

    /// <summary>
    /// Sets a three-image rating through fillAmount, with the whole part of f filling stars and the
    /// fraction partly filling the next one. For f = 2.5 the first two are full and the third is
    /// 0.5. For f = 1.4 the first is full, the second is 0.4 and the third is 0. Values of 3 or
    /// more fill all three.
    /// </summary>
    public static void ChangeStars(GameObject root, float f)
    {
        if (f >= 3f)
        {
            f = 3f;
            for (int i = 0;i < 3;i++)
            {
                root.transform.GetChild(i).GetComponent<Image>().fillAmount = 1;
            }
        }
        else if (f >= 2f)
        {
            for (int i = 0;i < 2; i++)
            {
                root.transform.GetChild(i).GetComponent<Image>().fillAmount = 1;
            }
            root.transform.GetChild(2).GetComponent<Image>().fillAmount = f - 2f;
        }
        else if (f >= 1f)
        {
            for (int i = 0; i < 1; i++)
            {
                root.transform.GetChild(i).GetComponent<Image>().fillAmount = 1;
            }
            // Clears the third star before the second gets its partial fill, so a lower rating
            // does not leave an older full third star in place.
            root.transform.GetChild(2).GetComponent<Image>().fillAmount = 0;
            root.transform.GetChild(1).GetComponent<Image>().fillAmount = f - 1f;
        }
        else
        {
            root.transform.GetChild(0).GetComponent<Image>().fillAmount = f;
            // Only the below-one branch clears every child. The other branches touch children 0 to
            // 2 only, so the root is expected to hold exactly three star images.
            for (int i = 1; i < root.transform.childCount; i++)
            {
                root.transform.GetChild(i).GetComponent<Image>().fillAmount = 0;
            }
        }
    }

    /// <summary>
    /// Keeps one identifier per install. The first call reads the device serial number, and later
    /// calls reuse the value stored under the "uuid" PlayerPrefs key. The value is written back and
    /// saved on every call, whichever path produced it.
    /// </summary>
    public static string GetUUID()
    {
        string uuid = string.Empty;
        if (PlayerPrefs.HasKey("uuid"))
        {
            uuid = PlayerPrefs.GetString("uuid");
        }
        else
        {
            uuid = AndroidHelper.GetDeviceSerialNumber();
            Debug.Log("UUID: " + uuid);
        }

        PlayerPrefs.SetString("uuid", uuid);
        PlayerPrefs.Save();

        return uuid;
    }

    /// <summary>
    /// Same lookup as GetBuildingTypeByName: value must already be lowercase, and COUNT means no
    /// match.
    /// </summary>
    public static TitanClass ClassTextToClass(string value)
    {
        foreach (TitanClass item in Enum.GetValues(typeof(TitanClass)))
        {
            if (item.ToString().ToLower() == value)
            {
                return item;
            }
        }
        return TitanClass.COUNT;
    }

    /// <summary>
    /// Spawns the floating-resources prefab on the nearest Canvas at or above parent, placed at
    /// parent's world position. It passes the t, u and c values through to UIFloatingResources,
    /// always in red.
    /// </summary>
    public static void CreateResourcesParticles(int t, int u, int c, GameObject parent)
    {
        var obj = ObjectsInstantiator.LoadObject(SharedImagesManagerEx.Instance.flotingResources);
        // Parenting to the canvas rather than to parent lets the effect outlive or move apart from
        // the element that triggered it.
        obj.GetComponent<RectTransform>().SetParent(parent.transform.GetComponentInParent<Canvas>().transform);
        obj.GetComponent<RectTransform>().localScale = Vector3.one;
        obj.GetComponent<RectTransform>().position = parent.GetComponent<RectTransform>().position;
        obj.GetComponent<RectTransform>().localRotation = Quaternion.identity;
        obj.GetComponent<UIFloatingResources>().Init(t, u, c, Color.red);
    }

    /// <summary>
    /// Same as the other overload, with a caller-chosen colour and the spawn point raised by addY
    /// in world units along y.
    /// </summary>
    public static void CreateResourcesParticles(int t, int u, int c, GameObject parent, Color color, float addY)
    {
        var obj = ObjectsInstantiator.LoadObject(SharedImagesManagerEx.Instance.flotingResources);
        obj.GetComponent<RectTransform>().SetParent(parent.transform.GetComponentInParent<Canvas>().transform);
        obj.GetComponent<RectTransform>().localScale = Vector3.one;
        obj.GetComponent<RectTransform>().position = new Vector3(parent.GetComponent<RectTransform>().position.x, parent.GetComponent<RectTransform>().position.y + addY, parent.GetComponent<RectTransform>().position.z);
        obj.GetComponent<RectTransform>().localRotation = Quaternion.identity;
        obj.GetComponent<UIFloatingResources>().Init(t, u, c, color);
    }

    /// <summary>
    /// Clears the container, then shows the tournament count as star icons, spending it greedily
    /// from the last value in starsValue down to the first. With starsValue [1, 5, 10] and 27
    /// tournaments it creates two index-2 stars, then one index-1 star for the remaining 7, then
    /// two index-0 stars for the last 2. A count of zero leaves the container empty.
    /// </summary>
    public static void CreateTournamentStars(Transform t, int tournaments)
    {
        foreach (Transform item in t)
        {
            // Destroy takes effect at the end of the frame, so the old children are still present
            // in the hierarchy while the new stars are added.
            GameObject.Destroy(item.gameObject);
        }

        if (tournaments == 0)
        {
            return;
        }

        //recorremos al reves
        for (int i = (GameDataManager.Instance.starsValue.Count - 1); i >= 0; i--)
        {
            int valueOfStar = GameDataManager.Instance.starsValue[i];
            // Both operands are ints, so the division already truncates before FloorToInt. A star
            // value of zero would throw here.
            int numOfStars = Mathf.FloorToInt(tournaments / valueOfStar);
            if (numOfStars > 0)
            {
                //creamos las estrellas
                for (int j = 0; j < numOfStars; j++)
                {
                    GameObject auxObj = new GameObject();
                    Image imgAux = auxObj.AddComponent<Image>();
                    imgAux.sprite = SharedImagesManagerEx.Instance.GetTournamentStarSprite(i);
                    // The sprite's native size sets the icon's size, and position and rotation are
                    // reset under t, which leaves layout to the container.
                    imgAux.SetNativeSize();
                    auxObj.transform.SetParent(t);
                    auxObj.transform.localScale = Vector3.one;
                    auxObj.transform.localPosition = Vector3.zero;
                    auxObj.transform.localRotation = Quaternion.identity;
                }
            }
            //calculamos el resto para ir por la siguente estrella
            tournaments %= valueOfStar;
        }
    }

    /// <summary>
    /// Builds the common request fields: player, device, uuid, release, platform and os. The
    /// default "-1" means the logged-in user's ID; any other value is sent as the player. Platform
    /// is always "android".
    /// </summary>
    public static ObmelorDictionary<string, string> CreateCommonDictionary(string customPlayerId = "-1")
    {
        if (customPlayerId == "-1")
        {
            customPlayerId = ConnectionManager.userID;
        }
        ObmelorDictionary<string, string> wdic = new ObmelorDictionary<string, string>();
        wdic.Add("player", customPlayerId);
        wdic.Add("device", ConnectionManager.DeviceModel);
        wdic.Add("uuid", ConnectionManager.DeviceIdentifier);
        wdic.Add("release", Constants.Release);
        wdic.Add("platform", "android");
        wdic.Add("os", ConnectionManager.OSName);

        return wdic;
    }

    /// <summary>
    /// Orders pairs by their string key only and ignores the int value. It uses string.CompareTo,
    /// which is culture-sensitive.
    /// </summary>
    public static int CompareTitansOrder(KeyValuePair<string, int> a, KeyValuePair<string, int> b)
    {
        return a.Key.CompareTo(b.Key);
    }

    /// <summary>
    /// Adds pilot XP and can optionally drive two overlaid sliders. Both sliders run from 0 to
    /// 1.18, and 0.18 is the empty point of the current level. If level thresholds are 100 and 200,
    /// with old XP 120 and new XP 150, the initial bar is 0.38 and the added bar is 0.68. When
    /// changeUI is true, initialSlider, addXpSlider and lblLevel must be supplied.
    /// </summary>
    public static void ManagePilotXP(PlayerPilot pilot, int xp, bool changeUI, Slider initialSlider = null, Slider addXpSlider = null, Text lblXp = null, Text lblLevel = null, GameObject[] lblMax = null, Image imgMedal = null, GameObject lvlUpObj = null, float armor = 1)
    {
        if (xp < 0)
        {
            xp = 0;
        }
        string pilotName = pilot.name;
        int oldlevel = pilot.level;
        int oldxp = pilot.xp;
        int maxLevel = pilot.GetMaxLevel();

        //Control para no pasarnos de la xp maxima posible
        int maxXP = GameDataManager.Instance.pilots[pilotName].GetPiloMaxXP(maxLevel);
        // Caps the gain so the total never goes past the XP total of the pilot's maximum level. A
        // pilot already at or above that total ends up with a zero or negative gain.
        if ((oldxp + xp) > maxXP)
        {
            xp = maxXP - oldxp;
        }

        // Without UI the XP is always applied. With UI it is applied only while armor is positive,
        // so a result screen with zero armor shows the bars without changing the pilot.
        if (!changeUI || armor > 0)
        {
            pilot.xp += xp;
        }
        
        if (!changeUI)
        {
            return;
        }

        addXpSlider.gameObject.SetActive(true);
        lblLevel.gameObject.SetActive(true);

        // At or above the cap the bars show a full base and an empty gain, whatever the XP passed
        // in.
        if (oldlevel >= maxLevel)
        {
            if (lvlUpObj != null)
            {
                lvlUpObj.gameObject.SetActive(false);
            }

            lblLevel.text = oldlevel.ToString();
            initialSlider.minValue = 0;
            initialSlider.maxValue = 1f;
            initialSlider.value = initialSlider.maxValue;

            addXpSlider.minValue = 0f;
            addXpSlider.maxValue = 1.18f;
            addXpSlider.value = addXpSlider.minValue;

        }
        else
        {
            lblLevel.text = pilot.level.ToString();

            if (xp > 0)
            {
                initialSlider.minValue = 0;
                initialSlider.maxValue = 1.18f;
                
                addXpSlider.minValue = 0;
                addXpSlider.maxValue = 1.18f;
                
                // A level rise is detected by comparing pilot.level after the XP change with the
                // level read before it.
                if (pilot.level > oldlevel)
                {
                    // The index expressions reduce to oldlevel - 1 and oldlevel, so progress is
                    // measured against the level the pilot just left. The base bar is reset to
                    // empty so that the gain bar shows the whole step.
                    addXpSlider.value = 0.18f + ((pilot.xp - (float)pilot.pilotData.GetPiloMaxXP(pilot.level - 1 - (pilot.level - oldlevel))) / ((float)pilot.pilotData.GetPiloMaxXP(pilot.level - (pilot.level - oldlevel)) - (float)pilot.pilotData.GetPiloMaxXP(pilot.level - 1 - (pilot.level - oldlevel))));   
                    initialSlider.value = 0.18f;

                    // The player's goals are told about each level-up and refreshed right away.
                    PlayerManager.Instance.player.goals.PilotLevelUp(pilot.name);
                    GoalsManager.instance.RefreshGoals();
                }
                else
                {
                    addXpSlider.value = 0.18f + ((pilot.xp - (float)pilot.pilotData.GetPiloMaxXP(pilot.level - 1)) / ((float)pilot.pilotData.GetPiloMaxXP(pilot.level) - (float)pilot.pilotData.GetPiloMaxXP(pilot.level - 1)));                    
                    initialSlider.value = 0.18f + ((oldxp - (float)pilot.pilotData.GetPiloMaxXP(pilot.level - 1)) / ((float)pilot.pilotData.GetPiloMaxXP(pilot.level) - (float)pilot.pilotData.GetPiloMaxXP(pilot.level - 1)));
                }
            }
            else
            {
                initialSlider.minValue = 0;
                initialSlider.maxValue = 1.18f;
                
                addXpSlider.minValue = 0;
                addXpSlider.maxValue = 1.18f;
                
                // With no XP gained, only the base bar shows current progress and the gain bar is
                // left at its empty point.
                initialSlider.value = 0.18f + ((oldxp - (float)pilot.pilotData.GetPiloMaxXP(pilot.level - 1)) / ((float)pilot.pilotData.GetPiloMaxXP(pilot.level) - (float)pilot.pilotData.GetPiloMaxXP(pilot.level - 1)));
                addXpSlider.value = 0.18f;
            }
        }
    }

    /// <summary>
    /// Saves a pending PvP result under "stored_pvp" before it is known. The JSON holds the mode,
    /// the uids of the robots used, the building level, the ranking, the trophies to deduct and the
    /// enemy id. CheckStoredPVP reads exactly these field names.
    /// </summary>
    public static void StorePVPInfo(string enemyId, string pvp, List<Titan> titans, string ranking, int buildindLevel, int trophies)
    {
        JSONClass jsonClass = new JSONClass();
        jsonClass["pvp"] = pvp;
        JSONArray jsonArray = new JSONArray();
        foreach (Titan titan in titans)
        {
            jsonArray.Add(titan.uid);
        }
        jsonClass["titans"] = jsonArray;

        jsonClass["buildingLevel"] = new JSONData(buildindLevel);
        jsonClass["ranking"] = ranking;
        jsonClass["trophies"] = new JSONData(trophies);
        jsonClass["id"] = enemyId;
        Debug.Log(jsonClass.ToString());
        PlayerPrefs.SetString("stored_pvp", jsonClass.ToString());
    }

    /// <summary>
    /// Replays a saved PvP entry as a loss. It sends the killed command and a lost result, deducts
    /// the stored trophies, sets every listed robot the player still owns to zero armor, and
    /// refreshes the top bar. It returns true only if all of that finished without an exception.
    /// </summary>
    public static bool CheckStoredPVP()
    {
        bool storedPVP = false;
        try
        {
            if (PlayerPrefs.HasKey("stored_pvp"))
            {
                Debug.LogFormat("<color=green>{0}</color>",PlayerPrefs.GetString("stored_pvp"));
                JSONClass storedPVPObj = JSON.Parse(PlayerPrefs.GetString("stored_pvp")).AsObject;
                List<string> titansUids = new List<string>();
                foreach (JSONNode item in storedPVPObj["titans"].AsArray)
                {
                    titansUids.Add(item.Value);
                }
                var storedPVPType = storedPVPObj["pvp"].Value;
                var storedBuildingLevel = storedPVPObj["buildingLevel"].AsInt;
                var storedRankings = storedPVPObj["ranking"].Value;
                var substractTrophy = storedPVPObj["trophies"].AsInt;
                var idEnemy = storedPVPObj["id"].Value;
                CommandManager.Instance.SendPVPKilledCommand(idEnemy, storedPVPType, titansUids);
                ConnectionManager.Instance.SendPVPResult(false, idEnemy, new List<GameObject>(), storedRankings, Utils.GetTimestamp(), storedBuildingLevel);
                PlayerManager.Instance.player.trophies -= substractTrophy;
                foreach (string uid in titansUids)
                {
                    if (PlayerManager.Instance.player.titans.ContainsKey(uid))
                    {
                        PlayerManager.Instance.player.titans[uid].armor = 0;
                    }
                }
                MegaManager.Instance.topBar.UpdateTrophies(true);
                storedPVP = true;
            }
        }
        catch (Exception ex)
        {
            Debug.LogError("Error checking pvp: " + ex.Message);
        }

        // The key is removed whether the replay worked, failed or never existed, so one saved
        // result is handled at most once.
        CleanStorePVP();
        return storedPVP;
    }

    /// <summary>
    /// Deleting only when the key exists keeps a call with nothing stored from doing anything.
    /// </summary>
    public static void CleanStorePVP()
    {
        if (PlayerPrefs.HasKey("stored_pvp"))
        {
            PlayerPrefs.DeleteKey("stored_pvp");
        }
    }

    /// <summary>
    /// Builds test data in JSON: 4 classes times 3 modifications times 4 part slots times 3
    /// categories gives 144 pieces with ids from 400. One robot entry is made per part slot, giving
    /// 48 robots with ids from 100. Every arm piece is named "arm_ranged" because the attack type
    /// is fixed.
    /// </summary>
    public static void TitanGenerator()
    {
        var type = AttackType.RANGED;
        var rare = TitanSubCategory.EPIC;

        List<TitanClass> lClass = new List<TitanClass>();
        List<TitanCategory> lCat = new List<TitanCategory>();
        List<TitanPartModification> lModif = new List<TitanPartModification>();
        List<TitanPartType> lTypes = new List<TitanPartType>();
        lClass.Add(TitanClass.TANK);
        lClass.Add(TitanClass.RANGED);
        lClass.Add(TitanClass.SUPPORT);
        lClass.Add(TitanClass.HEALER);
        lCat.Add(TitanCategory.BASIC);
        lCat.Add(TitanCategory.PRO);
        lCat.Add(TitanCategory.ELITE);
        lModif.Add(TitanPartModification.X);
        lModif.Add(TitanPartModification.Y);
        lModif.Add(TitanPartModification.Z);
        lTypes.Add(TitanPartType.BODY);
        lTypes.Add(TitanPartType.LEGS);
        lTypes.Add(TitanPartType.ARM);
        lTypes.Add(TitanPartType.ARM);

        JSONClass pieces = new JSONClass();
        JSONClass titans = new JSONClass();

        int titanPiece = 400;
        int titanId = 100;
        foreach (var classT in lClass)
        {
            foreach (var modType in lModif)
            {
                foreach (var pieceType in lTypes)
                {
                    foreach (var part in lCat)
                    {
                        JSONClass piece = new JSONClass();
                        piece["armor"] = new JSONData(100);
                        piece["cat"] = part.ToString().ToLower();
                        piece["class"] = classT.ToString().ToLower();
                        piece["dmg"] = new JSONData(100);
                        piece["mod"] = modType.ToString().ToLower();
                        var pieceTypeName = pieceType == TitanPartType.ARM ? string.Format("{0}_{1}", pieceType.ToString().ToLower(), type.ToString().ToLower()) : pieceType.ToString().ToLower();
                        piece["part"] = pieceTypeName;
                        piece["rarity"] = new JSONData(rare.ToString().ToLower());
                        piece["res"] = new JSONData(0);
                        piece["resb"] = new JSONData(0);
                        piece["rese"] = new JSONData(0);
                        piece["xp"] = new JSONData(100);
                        pieces[titanPiece.ToString()] = piece;
                        titanPiece += 1;
                    }

                    JSONClass titan = new JSONClass();
                    titan["uid"] = titanId.ToString();
                    // Each robot refers to the four highest piece ids used so far, counted back
                    // from the running piece counter.
                    titan["arml"] = new JSONData(titanPiece - 1);
                    titan["armr"] = new JSONData(titanPiece - 2);
                    titan["legs"] = new JSONData(titanPiece - 3);
                    titan["body"] = new JSONData(titanPiece - 4);
                    titan["class"] = classT.ToString().ToLower();
                    titan["power"] = new JSONData(500);
                    titan["armor"] = new JSONData(100);
                    titans[titanId.ToString()] = titan;
                    titanId += 1;

                }
            }
        }

        JSONClass finalClass = new JSONClass();
        finalClass["pieces"] = pieces;
        finalClass["titans"] = titans;
        Debug.Log(finalClass);
    }

    /// <summary>
    /// Builds the Resources path of a full robot prefab from its class name, its category letter B,
    /// P or E, its modification and an evolution level. A collected, owned rank 2 tank of PRO
    /// category gives a path ending in Tank_P_Mod, then the modification, then _Ev2. Classes or
    /// categories outside the switches leave their part of the name empty.
    /// </summary>
    public static string GetTitanUri(TitanCollectionData titanData, bool titanLevel = false)
    {
        string classString = string.Empty;
        switch (titanData.titanClass)
        {
            case TitanClass.TANK:
                classString = "Tank";
                break;
            case TitanClass.RANGED:
                classString = "Ranged";
                break;
            case TitanClass.SUPPORT:
                classString = "Support";
                break;
            case TitanClass.HEALER:
                classString = "Healer";
                break;
        }
        string categoryString = string.Empty;
        switch (titanData.category)
        {
            case TitanCategory.BASIC:
                categoryString = "B";
                break;
            case TitanCategory.PRO:
                categoryString = "P";
                break;
            case TitanCategory.ELITE:
                categoryString = "E";
                break;
        }
        string level = "1";
        //Solo usaremos el nivel de los karmadizados, buscamos el titan en el inventario y si no lo tenemos ponemos el nivel 1
        if (titanLevel && PlayerManager.Instance.player.titans.ContainsKey(titanData.id.ToString()))
        {
            Titan titan = PlayerManager.Instance.player.titans[titanData.id.ToString()];
            if (titan.collected)
            {
                level = titan.rank.ToString();
            }
        }

        var fbxName = string.Format("Prefabs/FullTitans/Pfb_Md_{0}_{1}_Mod{2}_Ev{3}", classString, categoryString, titanData.modification, level);

        return fbxName;
    }


    /// <summary>
    /// Loads a robot prefab through the caching loader and sets up its mech structure for the
    /// robot's class. It tries the rank-specific path first and falls back to the level-1 path. The
    /// out URI reports which path was loaded. A non-empty loadKey adds the IsCustom option.
    /// </summary>
    public static void InstantiateTitan(GameObject parent, TitanCollectionData titanData, out GameObject instantiated, out string instantiadedUri, string loadKey = null, string loadTag = null)
    {
        instantiadedUri = Utils.GetTitanUri(titanData, true);
        // ManualDestroy means the caller owns the returned object's lifetime and must release it.
        ECachingLoaderOptions options = ECachingLoaderOptions.ManualDestroy
                                         | ECachingLoaderOptions.AllowLoadFromCache
                                         | (string.IsNullOrEmpty(loadKey) ? ECachingLoaderOptions.None : ECachingLoaderOptions.IsCustom);

        instantiated = GenericSingleton<CachingLoader>.Instance.Load<GameObject>(instantiadedUri, null, loadKey, options, null, loadTag);
        if (instantiated == null)
        {
            instantiadedUri = Utils.GetTitanUri(titanData, false);
            instantiated = GenericSingleton<CachingLoader>.Instance.Load<GameObject>(instantiadedUri, null, loadKey, options, null, loadTag);
        }
        DebugUtils.Log(instantiadedUri, Color.magenta);
        // The loaded object must carry a Mech component. If both paths return null, this line
        // throws.
        instantiated.GetComponent<Mech>().Generate_Mech_Structure(titanData.titanClass);
        //en caso de pasarle el parent lo configuramos
        if (parent != null)
        {
            instantiated.transform.SetParent(parent.transform);
            instantiated.transform.localPosition = Vector3.zero;
            instantiated.transform.localRotation = Quaternion.identity;
            instantiated.transform.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// Random.Range with int arguments excludes the upper bound, so the id is a decimal string from
    /// 0 to int.MaxValue - 1. It is not guaranteed to be unique.
    /// </summary>
    public static string GenerateRandomSessionId()
    {
        return UnityEngine.Random.Range(0, int.MaxValue).ToString();
    }
}
