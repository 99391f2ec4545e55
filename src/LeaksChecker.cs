/*
 * Reports objects that outlive a scene. Callers register objects with AddObject; CheckAndDump
 * forces asset unloading and a garbage collection, lists every registered object still reachable,
 * writes the report to a file section named after the current scene and then clears all tracking
 * for the next round.
 */
using System;
using System.Text;
using UnityEngine;
using Object = System.Object;
using System.Collections.Generic;

public class LeaksChecker : GenericSingleton<LeaksChecker>, ICleanupable, IInitializable, ILeaksChecker
{
    #region Constants

    private const string HeaderFormat = "{0}\nAlive:\n";
    private const string MessageFormat = "Object: {0} {1}\n";
    private const string LeakedFormat = "\nLeaked: {0}\n";
    private const string SectionFormat = "LC_{0}";

    #endregion Constants

    #region Fields

    /// <summary>
    /// Weak references, so registering an object does not itself keep it alive; index-aligned with
    /// _names.
    /// </summary>
    private readonly List<WeakReference> _objectsToCheck;
    private readonly List<String> _names;
    private readonly StringBuilder _stringBuilder;
    #endregion Fields

    #region Methods

    public LeaksChecker()
    {
        _objectsToCheck = new List<WeakReference>();
        _names = new List<string>();
        _stringBuilder = new StringBuilder();
    }

    public void Init()
    {
    }

    public void AddObject(Object obj, string name = "")
    {
        _objectsToCheck.Add(new WeakReference(obj));
        // Falls back to the runtime type name when no name is given.
        _names.Add(!string.IsNullOrEmpty(name) ? (string)name.Clone() : obj.GetType().ToString());
    }

    public void CheckAndDump()
    {
        Resources.UnloadUnusedAssets();
        GC.Collect();

        var name = Application.loadedLevelName;
        _stringBuilder.AppendFormat(HeaderFormat, name);
        var leaksCount = 0;
        int i = 0, objsC = _objectsToCheck.Count;
        for (; i < objsC; ++i)
        {
            var wr = _objectsToCheck[i];
            // Anything still alive after the forced collection is counted as leaked; with three
            // objects registered and one still alive, the report ends with Leaked: 1.
            if (wr.IsAlive)
            {
                var objName = _names[i];
                _stringBuilder.AppendFormat(MessageFormat, objName ?? string.Empty, wr.Target.ToString());
                leaksCount++;
            }
        }
        _stringBuilder.AppendFormat(LeakedFormat, leaksCount);
        DebugUtils.DumpToFile(string.Format(SectionFormat, name), _stringBuilder.ToString(), true);
        Clear();
    }

    public void Clear()
    {
        _objectsToCheck.Clear();
        _names.Clear();
        RefToUriUtils.Clear(_stringBuilder);
    }

    public void Cleanup()
    {
        Clear();
    }

    #endregion Methods
}
