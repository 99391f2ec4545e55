/*
 * Produces repeatable random numbers from a string seed held on one shared instance. Each draw
 * hashes the current seed text with xxHash, keeps the decimal hash as the next seed, and reduces
 * it modulo the range width. The weighted-key and list helpers sort their keys or elements first,
 * so a given seed maps to the same choice whatever order the input enumerates in.
 */
using System.Collections.Generic;
using System.Text;
using NativeToolboxLib;
using UnityEngine;

public class ObmelorRandomManager
  {
    static ObmelorRandomManager _instance;

    public string seed;

    /// <summary>
    /// Receives the old seed before each draw; until the first draw it holds a number from Unity's
    /// global generator.
    /// </summary>
    public string lastSeed = UnityEngine.Random.Range (0, 1073741823).ToString ();

    public ObmelorRandomManager ()
    {
      _instance = this;
      Init ();
    }

    public static ObmelorRandomManager Instance {
      get {
        if (_instance == null)
          _instance = new ObmelorRandomManager ();
        return _instance;
      }
    }

    public void Init ()
    {

    }

    /// <summary>
    /// Chances are fractions scaled by 10000 and compared against a draw in 0..9999. Keys are
    /// visited in sorted order, and the first whose running total exceeds the draw wins. Example:
    /// {a:0.25, b:0.5} gives bounds 2500 and 7500, so a draw of 3000 returns b and 8000 returns
    /// null.
    /// </summary>
    public static string GetRandomKey (SimpleJSON.JSONClass objChances)
    {
      if (Constants.DebugRandom)
        Debug.LogFormat ("<color=yellow>GetRandomKey: {0}</color> ", objChances);
      List<string> keys = new List<string> ();
      foreach (string key in objChances.Keys)
        keys.Add (key);
      keys.Sort ();
      uint total = 0;
      foreach (string key in keys) {
        total += (uint)(objChances [key].AsFloat * 10000f);
      }
      int value = (int)ObmelorRandomManager.Instance.GetRandom (0, 10000);
      int cont = 0;
      foreach (string key in keys) {
        cont += (int)(objChances [key].AsFloat * 10000f);
        if (value < cont) {
          if (Constants.DebugRandom)
            Debug.LogFormat ("<color=yellow>GetRandomKey Result {0} </color> ", key);
          return key;
        }
      }
      if (Constants.DebugRandom)
        Debug.LogFormat ("<color=green>GetRandomKey Result null</color>");
      return null;
    }

    /// <summary>
    /// Integer weights summed form the draw range, so any positive total lands on some key.
    /// Example: {x:1, y:3} draws 0..3, where 0 picks x and 1 to 3 pick y. With all weights zero the
    /// result is the empty string, and value is only logged.
    /// </summary>
    public static string GetRandomKey (ObmelorDictionary<string, int> dic, string value)
    {
      if (Constants.DebugRandom)
        Debug.LogFormat ("<color=yellow>GetRandomKey {0}</color>", value);
      List<string> keys = new List<string> ();
      foreach (string key in dic.Keys) {
        keys.Add (key);
      }
      keys.Sort ();
      uint chance = 0;
      foreach (string key in keys)
        chance += (uint)dic [key];
      int value2 = (int)ObmelorRandomManager.Instance.GetRandom (0, chance);
      int cont2 = 0;
      foreach (string key in keys) {
        cont2 += dic [key];
        if (value2 < cont2) {
          if (Constants.DebugRandom)
            Debug.LogFormat ("<color=green>GetRandomKey Result {0}</color>", key);
          return key;
        }
      }
      return string.Empty;
    }

    public static string GetRandomListElement (List<string> list, string value)
    {
      if (Constants.DebugRandom)
        Debug.LogFormat ("<color=yellow>GetRandomListElement {0}</color>", value);
      // Sorting a copy leaves the caller's list untouched while fixing the order the index refers
      // to.
      List<string> listTmp = new List<string> ();
      listTmp.AddRange (list);
      listTmp.Sort ();
      int valueTmp = (int)ObmelorRandomManager.Instance.GetRandom (0, (uint)listTmp.Count);
      if (Constants.DebugRandom)
        Debug.LogFormat ("<color=green>GetRandomListElement result {0}</color>", listTmp [valueTmp]);
      return listTmp [valueTmp];
    }

    /// <summary>
    /// Returns min..max-1. Equal bounds return min without advancing the seed.
    /// </summary>
    public uint GetRandom (uint min = 0, uint max = 10000)
    {
      if (Constants.DebugRandom)
        Debug.LogFormat ("<color=yellow>GetRandom {0} {1}</color>", min, max);
      uint diff = max - min;
      if (diff < 0) {
        if (Constants.DebugRandom)
          Debug.LogFormat ("<color=yellow>GetRandom diff < 0 </color>");
        return 0;
      }
      if (diff == 0) {
        if (Constants.DebugRandom)
          Debug.LogFormat ("<color=yellow>GetRandom diff = 0 </color>");
        return min;
      }
      // generate a new seed
      lastSeed = seed;
      seed = xxHash.CalculateHash (Encoding.UTF8.GetBytes (seed.ToString ()), -1, 0).ToString ();
      // The stored preference lets the sequence continue from the same point in a later session.
      PlayerPrefs.SetString ("seed", seed);
      // Example: min 0, max 10 and a hash of 1234567 gives 7.
      uint num = uint.Parse (seed) % diff;
      if (Constants.DebugRandom)
        Debug.LogFormat ("<color=green>GetRandom Result {0} seed {1}</color>", min + num, seed);
      return min + num;
    }

    /// <summary>
    /// Max is inclusive here, since the modulus is diff + 1, so 0..10 has 11 outcomes, and equal
    /// bounds still advance the seed.
    /// </summary>
    public uint GetRandomRange (uint min, uint max)
    {
      if (Constants.DebugRandom)
        Debug.LogFormat ("<color=yellow>GetRandom {0} {1}</color>", min, max);
      uint diff = max - min;
      if (diff < 0) {
        if (Constants.DebugRandom)
          Debug.LogFormat ("<color=yellow>GetRandom diff < 0 </color>");
        return 0;
      }
      // generate a new seed
      lastSeed = seed;
      seed = xxHash.CalculateHash (Encoding.UTF8.GetBytes (seed.ToString ()), -1, 0).ToString ();
      PlayerPrefs.SetString ("seed", seed);
      uint num = uint.Parse (seed) % (diff + 1);
      if (Constants.DebugRandom)
        Debug.LogFormat ("<color=green>GetRandom result {0} seed {1}</color>", min + num, seed);
      return min + num;
    }

    public uint GetRandomRange2 (uint min, uint max)
    {
      if (Constants.DebugRandom)
        Debug.LogFormat ("<color=yellow>GetRandom {0} {1}</color>", min, max);
      uint diff = max - min;
      if (diff < 0) {
        if (Constants.DebugRandom)
          Debug.LogFormat ("<color=yellow>GetRandom diff < 0 </color>");
        return 0;
      }
      if (diff == 0) {
        if (Constants.DebugRandom)
          Debug.LogFormat ("<color=yellow>GetRandom diff == 0 </color>");
        return min;
      }
      // generate a new seed
      lastSeed = seed;
      // An empty seed is replaced by the hash of a fresh Utils.GenerateUID value; this method
      // keeps the new seed only in memory.
      if (string.IsNullOrEmpty (seed))
        seed = xxHash.CalculateHash (Encoding.UTF8.GetBytes (Utils.GenerateUID ()), -1, 0).ToString ();
      else
        seed = xxHash.CalculateHash (Encoding.UTF8.GetBytes (seed), -1, 0).ToString ();
      uint num = uint.Parse (seed) % (diff + 1);
      if (Constants.DebugRandom)
        Debug.LogFormat ("<color=green>GetRandom Result {0} seed {1}</color>", min + num, seed);
      return min + num;
    }
  }
