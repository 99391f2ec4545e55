/*
 * Logs arrays and lists as space-separated values, writes text into files under
 * Application.persistentDataPath, counts loaded objects of a type by name, and makes shallow
 * copies through reflection. DumpToFile is the shared output point: stopwatch dumps,
 * MergeFilenamesAndDumpToFile and DumpObjectsList all pass their text to it. It either appends to
 * one file per section with a header line, or creates a file whose name carries the runtime and
 * UTC timestamp. The shared stopWatch instance gives every caller one timer stack and one timer
 * list.
 */
using System;

using System.IO;

using System.Linq;

using System.Text;

using System.Collections.Generic;

using System.Reflection;



using UnityEngine;



public static class DebugUtils

{

    /// <summary>
    /// Unity adds this suffix to the names of instantiated copies, so removing it makes clones
    /// count as their source name.
    /// </summary>
    public const string RemoveFromFileName = "(Clone)";



    private const string PrintArrayFormat = "{0} ";

    private const string FileFormat = "{0}/{1}.log";

    private const string NewFileFormat = "{0}/{1}_{2}_{3}.log";

    private const string HeaderFormat = "{0} {1} {2}\n";

    private const string DateTimeFormat = "{0}_{1}_{2}__{3}_{4}_{5}_{6}";

    private const string DumpGOsTotalFormat = "Total: {0}\n";

    private const string GoNumberSeparator = " : ";

    private const string GoLinesSeparator = "\n";

    private const string MemberwiseCloneMethodName = "MemberwiseClone";

    private const string ColorFormat = "#{0:X2}{1:X2}{2:X2}";

    private const string DebugLogFormat = "<color={0}>{1}</color>";



    public static readonly DebugStopwatch stopWatch = new DebugStopwatch();



    /// <summary>
    /// Each element's ToString is followed by a space, so [1, 2, 3] logs "1 2 3 "; a null element
    /// throws.
    /// </summary>
    public static void Print(this Array array)

    {

        StringBuilder builder = new StringBuilder();

        for (int i = 0, length = array.Length; i < length; i++)

        {

            builder.AppendFormat(PrintArrayFormat, array.GetValue(i).ToString());

        }



        Debug.Log(builder.ToString());

    }



    public static void Print<T>(this List<T> list)

    {

        StringBuilder builder = new StringBuilder();

        for (int i = 0, length = list.Count; i < length; i++)

        {

            builder.AppendFormat(PrintArrayFormat, list[i].ToString());

        }



        Debug.Log(builder.ToString());

    }



    /// <summary>
    /// Returns false without touching the disk when the name or data is null or empty. Deleting
    /// first makes AppendAllText act as an overwrite.
    /// </summary>
    public static bool DumpToFileSimple(string fileName, string data)

    {

        if (string.IsNullOrEmpty(fileName) || string.IsNullOrEmpty(data))

        {

            return false;

        }



        string file = Path.Combine(Application.persistentDataPath, fileName);

        if (File.Exists(file))

        {

            File.Delete(file);

        }



        File.AppendAllText(file, data);



        return true;

    }



    public static void DumpToFile(string sectionName, string data, bool newFile = true)

    {

        // Runtime in seconds plus the UTC day_month_year__hour_minute_second_millisecond stamp,
        // without zero padding.
        string time = Time.realtimeSinceStartup.ToString();

        DateTime utcNow = DateTime.UtcNow;

        string utcDateTime = string.Format(DateTimeFormat, utcNow.Day, utcNow.Month, utcNow.Year, utcNow.Hour, utcNow.Minute, utcNow.Second, utcNow.Millisecond);



        string path = string.Empty;

        // With newFile false, writes append to one file per section and each write gets a header
        // line of section, runtime and UTC stamp. With newFile true, each call gets its own file
        // named section_runtime_utc.log and no header.
        if (!newFile)

        {

            path = string.Format(FileFormat, Application.persistentDataPath, sectionName);

            data = string.Format(HeaderFormat, sectionName, time, utcDateTime) + data;

        }

        else

        {

            path = string.Format(NewFileFormat, Application.persistentDataPath, sectionName, time, utcDateTime);

        }



        File.AppendAllText(path, data);

    }



    public static void MergeFilenamesAndDumpToFile(string sectionName, params string[][] filenames)

    {

        // Only the keys are written, so the output is the distinct names across all arrays; e.g.
        // {"A(Clone)", "A"} and {"B"} give the lines A and B.
        Dictionary<string, int> dictionary = new Dictionary<string, int>();

        for (int i = 0, length = filenames.Length; i < length; i++)

        {

            for (int j = 0, l = filenames[i].Length; j < l; j++)

            {

                string filename = filenames[i][j];

                // Replace removes the suffix wherever it appears in the name, not only at the end.
                if (filename.Contains(DebugUtils.RemoveFromFileName))

                {

                    filename = filename.Replace(DebugUtils.RemoveFromFileName, string.Empty);

                }



                int count;

                if (!dictionary.TryGetValue(filename, out count))

                {

                    dictionary[filename] = 0;

                }

                else

                {

                    dictionary[filename]++;

                }

            }

        }



        StringBuilder builder = new StringBuilder();        

        foreach (string name in dictionary.Keys)

        {

            builder.AppendLine(name);

        }



        DebugUtils.DumpToFile(sectionName, builder.ToString());

    }



    public static void DumpObjectsList<T>(string baseFileName) where T : class

    {

        // Resources.FindObjectsOfTypeAll also returns inactive objects and loaded assets, not only
        // active scene objects.
        UnityEngine.Object[] objects = Resources.FindObjectsOfTypeAll(typeof(T));

        Dictionary<string, int> gameObjects = new Dictionary<string, int>();

        foreach (UnityEngine.Object obj in objects)

        {

            string name = obj.name;

            // Counts objects per name; three objects named "Enemy" produce the line "Enemy : 3".
            if (gameObjects.ContainsKey(name))

            {

                gameObjects[name]++;

            }

            else

            {

                gameObjects[name] = 1;

            }

        }



        string fullString;

        {

            // The total counts every object, including repeated names, so it equals the sum of the
            // per-name counts.
            fullString = string.Format(DebugUtils.DumpGOsTotalFormat, objects.Length);

            fullString += string.Join(GoLinesSeparator, gameObjects.Select(pair => pair.Key + GoNumberSeparator + pair.Value).ToArray());

            DumpToFile(baseFileName, fullString, true);

        }

    }



    /// <summary>
    /// Shallow copy made by calling the protected MemberwiseClone through reflection: fields are
    /// copied, and objects they reference are shared with the source. Null input returns null.
    /// </summary>
    public static T CloneObject<T>(this T obj) where T : class

    {

        if (obj == null)

        {

            return null;

        }



        MethodInfo inst = obj.GetType().GetMethod(MemberwiseCloneMethodName, BindingFlags.NonPublic | BindingFlags.Instance);

        if (inst != null)

        {

            return (T)inst.Invoke(obj, null);

        }

        return null;

    }



    /// <summary>
    /// Repeats symbol number times, e.g. ("\t", 3) gives three tabs; zero or a negative number
    /// gives an empty string.
    /// </summary>
    public static string FillString(string symbol, int number)

    {

        if (number > 0)

        {

            StringBuilder builder = new StringBuilder();

            for (int i = 0; i < number; i++)

            {

                builder.Append(symbol);

            }



            return builder.ToString();

        }



        return string.Empty;

    }



    public static void Log(string text, Color color)

    {

        // Channels are scaled to 0..255 and truncated, so Color.yellow (1, 0.92, 0.016) becomes
        // 255, 234, 4, which is "#FFEA04".
        string hexColor = string.Format(ColorFormat, (int)(color.r * 255), (int)(color.g * 255), (int)(color.b * 255));

    }

}
