/*
 * Takes snapshots of process memory and per-texture runtime memory and writes them as text into a
 * named section through DebugUtils.DumpToFile. Each SimpleMemoryProfiler owns one
 * SectionMemoryStats. DumpAndSave refreshes it through CollectData, then formats it either on its
 * own or as a difference against another profiler's last snapshot. Texture comparison is handed to
 * ProfilerMergeAlgorithm, whose current, added and freed lists are printed with an operation mark
 * for each texture. Sizes are printed in bytes, whole kilobytes and fractional megabytes, using a
 * divisor of 1024.
 */
using System;
using System.Text;
using UnityEngine;
using Object = UnityEngine.Object;
using Profiler = UnityEngine.Profiler;
using Resources = UnityEngine.Resources;
using Texture = UnityEngine.Texture;
using WKAdditionalTypes;

/// <summary>
/// Метод для дебага.
/// Простой профайлер для сохранения и сравнения статистик использования памяти.
/// В определенных местах Unity или приложения, получает информацию о меории и сохраняет ее в файл.
/// Возможно сравнить накладываемые статистики для отслеживания перерпределения памяти.
/// </summary>
public class SimpleMemoryProfiler
{
    #region API

    /// <summary>
    /// Сохранить память, при сравнении сохранится результат.
    /// </summary>
    /// <param name="toCompare">То с чем сравнить.</param>
    public void DumpAndSave(SimpleMemoryProfiler toCompare = null)
    {
        // Collecting first means the output always reflects this moment. The compared profiler is
        // not collected again, so it must have been dumped earlier, because its texture arrays
        // only exist after its own CollectData.
        _stats.CollectData();
        string result = _stats.ToString(toCompare == null ? null : toCompare._stats);
        DebugUtils.DumpToFile(_sectionName, result, _useNewFile);
    }

    #endregion

    #region Constructors

    public SimpleMemoryProfiler(string sectionName, bool newFile = true)
    {
        _useNewFile = newFile;
        // For example, a section name of "Menu" becomes "MP_Menu".
        _sectionName = string.Format(SectionNameFormat, sectionName);
    }

    #endregion

    #region Fields

    const string SectionNameFormat = "MP_{0}";

    /// <summary>
    /// Новый лог?
    /// </summary>
    readonly bool _useNewFile;

    /// <summary>
    /// Имя сесии для сохранения.
    /// </summary>
    readonly string _sectionName;

    protected readonly SectionMemoryStats _stats = new SectionMemoryStats();

    #endregion

    #region Subclasses

    protected class SectionMemoryStats
    {
        #region Constructors

        public SectionMemoryStats()
        {
            _stringsBuilder = new StringBuilder();
            // The six general slots are filled by fixed index in CollectData, so MemoryStatsCount
            // has to match that count.
            memoryStats = new long[MemoryStatsCount];
            memoryStatsNames = new string[MemoryStatsCount];
        }

        #endregion

        #region API

        public void CollectData()
        {
            //включить профилер, если не включен.
            if (!Profiler.enabled)
            {
                // Profiler.enabled is left switched on afterwards; nothing here turns it off.
                Profiler.enabled = true;
            }

            memoryStatsNames[0] = "GC.GetTotalMemory";
            // Passing false reads the managed heap without forcing a collection first, so the
            // value can include garbage that has not been collected yet.
            memoryStats[0] = GC.GetTotalMemory(false);

            memoryStatsNames[1] = "GetMonoHeapSize";
            memoryStats[1] = Profiler.GetMonoHeapSize();

            memoryStatsNames[2] = "GetMonoUsedSize";
            memoryStats[2] = Profiler.GetMonoUsedSize();

            memoryStatsNames[3] = "GetTotalAllocatedMemory";
            memoryStats[3] = Profiler.GetTotalAllocatedMemory();

            memoryStatsNames[4] = "GetTotalReservedMemory";
            memoryStats[4] = Profiler.GetTotalReservedMemory();

            memoryStatsNames[5] = "GetTotalUnusedReservedMemory";
            memoryStats[5] = Profiler.GetTotalUnusedReservedMemory();

            // FindObjectsOfTypeAll returns every loaded texture, including assets that are not
            // used in a scene and hidden objects.
            Object[] textures = Resources.FindObjectsOfTypeAll(typeof (Texture));

            int texturesLength = textures.Length;
            // The texture arrays are recreated on each call, so their length always equals the
            // number of textures found now.
            texturesNames = new string[texturesLength];
            texturesMemory = new long[texturesLength];
            totalTexturesMemory = 0;

            //при сравнении списков, сортируем шеред.
            Array.Sort(textures, (Object x, Object y) => x.name.CompareTo(y.name));

            // The textures were sorted by name just above, so texturesNames is in name order and
            // two snapshots list shared textures in the same sequence for the comparison.
            for (int i = 0; i < texturesLength; i++)
            {
                Object texture = textures[i];
                texturesNames[i] = texture.name;
                // The assignment stores this texture's runtime byte size and adds it to
                // totalTexturesMemory in the same expression.
                totalTexturesMemory += texturesMemory[i] = Profiler.GetRuntimeMemorySize(texture);
            }
        }

        public StringBuilder ToStringBuilider(SectionMemoryStats toCompare = null)
        {
            // A null argument gives a plain listing. Otherwise every figure is shown together with
            // its change from toCompare.
            return toCompare == null ? SimpleProfilingInformation() : IncrementalProfilingInformation(toCompare);
        }

        private StringBuilder IncrementalProfilingInformation(SectionMemoryStats toCompare)
        {
            _stringsBuilder.Length = 0;
            _stringsBuilder.Append(SectionName00);

            //накладываем переменные
            AppendMemoryStatsDiff(_stringsBuilder, memoryStatsNames, memoryStats, toCompare.memoryStats);

            _stringsBuilder.AppendFormat(SectionName01, texturesNames.Length);

            // The old snapshot's arrays are passed first and the current ones second. The first
            // three lists of the result are printed as current, added and freed textures.
            var algorithm = new ProfilerMergeAlgorithm<string, long>(toCompare.texturesNames,
                                                                                 toCompare.texturesMemory, texturesNames, texturesMemory);
            Tuple<OutValue<string, long>[], OutValue<string, long>[], OutValue<string, long>[], OutValue<string, long>[]> result = algorithm.Calculate();
            TexturesMemoryStatsDiff(_stringsBuilder, result.Frist, result.Second, result.Third);

            // Total texture memory goes through the same diff routine by wrapping each value in a
            // one-element array.
            AppendMemoryStatsDiff(_stringsBuilder, new[] { TotalMemorySection }, new[] { totalTexturesMemory }, new[] { toCompare.totalTexturesMemory });
            TexturesGeneralInfo(_stringsBuilder, texturesNames.Length, toCompare.texturesNames.Length);

            return _stringsBuilder;
        }

        private StringBuilder SimpleProfilingInformation()
        {
            _stringsBuilder.Length = 0;
            _stringsBuilder.Append(SectionName00);

            //обычные статистики
            AppendMemoryStats(_stringsBuilder, memoryStatsNames, memoryStats);

            _stringsBuilder.AppendFormat(SectionName01, texturesNames.Length);
            AppendMemoryStats(_stringsBuilder, texturesNames, texturesMemory);
            AppendMemoryStats(_stringsBuilder, new[] { TotalMemorySection }, new[] { totalTexturesMemory });

            _stringsBuilder.Append(SectionsEnd);

            return _stringsBuilder;
        }

        /// <summary>
        /// Вывести правильную статистку в соответствии концептом.
        /// Обычная каждый раз новая, а приращивающая - скорректированная с предыдущей.
        /// </summary>
        /// <param name="toCompare">То с чем сравнить, если null, то не наращиваем статистки.</param>
        /// <returns>Строчка</returns>
        public string ToString(SectionMemoryStats toCompare = null)
        {
            return ToStringBuilider(toCompare).ToString();
        }

        #endregion

        #region Static methods

        private static void TexturesGeneralInfo(StringBuilder builder, int newCount, int oldCount)
        {
            int diff = newCount - oldCount;
            // A negative difference carries its own minus, so only a plus is added. For example,
            // 12 textures now against 10 before prints +2 and +20%.
            string sign = diff < 0 ? string.Empty : "+";
            float procent = (newCount / (float)oldCount - 1.0f) * 100.0f;
            builder.AppendFormat(SectionName01Diff, newCount, sign, diff, procent);
        }

        private static void TexturesMemoryStatsDiff(StringBuilder builder, OutValue<string, long>[] total, OutValue<string, long>[] added, OutValue<string, long>[] deleted)
        {
            // Each entry line shows the operation mark, then the texture name in parentheses, then
            // its size.
            AppendMemoryStats(builder, "\nCurrent textures\n", total);
            AppendMemoryStats(builder, "\nAdded textures\n", added);
            AppendMemoryStats(builder, "\nFreed textures\n", deleted);
        }

        /// <summary>
        /// Добавить для OutMemoryStats
        /// </summary>
        private static void AppendMemoryStats(StringBuilder builder, string header, OutValue<string, long>[] items)
        {
            builder.Append(header);
            for (int i = 0, j = items.Length; i < j; i++)
            {
                OutValue<string, long> out_item = items[i];
                long bytes = out_item.value;
                // Kilobytes are cast to int when printed and megabytes stay fractional, so
                // 3,145,728 bytes prints as 3072KB 3MB.
                float kbytes = bytes / KbDivisor;
                float mbytes = kbytes / KbDivisor;
                builder.AppendFormat(MemoryFormatTexture, out_item.operation, out_item.key, bytes, (int)kbytes, mbytes);
            }
        }

        private static void AppendMemoryStatsDiff(StringBuilder builder, string[] names, long[] values, long[] oldValues)
        {
            // values and oldValues are both indexed through names, so each must be at least as
            // long as names.
            for (int i = 0, j = names.Length; i < j; i++)
            {
                long bytes = values[i];
                long oldBytes = oldValues[i];
                long bytesDiff = bytes - oldBytes;
                string sign = bytesDiff < 0 ? string.Empty : "+";
                float kbytesDiff = bytesDiff / KbDivisor;
                float kbytes = bytes / KbDivisor;
                float mbytes = kbytes / KbDivisor;
                float mbytesDiff = kbytesDiff / KbDivisor;
                // Example: 1500 bytes now against 1000 before gives +500 bytes, about +0.49KB and
                // +50%. A drop to 500 gives -500 and -50%, with no sign added.
                float procent = (bytes / (float)oldBytes - 1.0f) * 100.0f;
                builder.AppendFormat(MemoryFormatDiff, names[i], bytes, (int)kbytes, mbytes, sign, bytesDiff, kbytesDiff, mbytesDiff, procent);
            }
        }

        private static void AppendMemoryStats(StringBuilder builder, string[] names, long[] values)
        {
            for (int i = 0, j = names.Length; i < j; i++)
            {
                long bytes = values[i];
                float kbytes = bytes / KbDivisor;
                float mbytes = kbytes / KbDivisor;

                builder.AppendFormat(MemoryFormat, names[i], bytes, (int)kbytes, mbytes);

            }
        }

        #endregion

        #region Fields

        const int MemoryStatsCount = 6;

        const float KbDivisor = 1024.0f;

        //generic format
        const string MemoryFormat = "{0} : {1} {2}KB {3}MB\n";

        //generic format for textures
        const string MemoryFormatTexture = "{0} ({1}) : {2} {3}KB {4}MB\n";

        /// <summary>
        /// Placeholder {4} holds the sign and is repeated before each of the four change figures.
        /// </summary>
        const string MemoryFormatDiff = "{0} : {1} {2}KB {3}MB {4}{5} {4}{6}KB {4}{7}MB {4}{8}%\n";

        const string SectionName00 = "Memory\n";

        const string SectionName01 = "\nTextures {0}\n";

        /// <summary>
        /// Placeholder {1} is the sign, shared by the count change and the percentage.
        /// </summary>
        const string SectionName01Diff = "\nTextures {0} {1}{2} {1}{3}%\n";

        const string TotalMemorySection = "\nTotal texture memory";

        const string SectionsEnd = "\n\n";

        /// <summary>
        /// Main memory stats.
        /// </summary>
        public readonly long[] memoryStats;

        /// <summary>
        /// The memory stats names.
        /// </summary>
        public readonly string[] memoryStatsNames;

        /// <summary>
        /// Textures names.
        /// </summary>
        public string[] texturesNames;

        /// <summary>
        /// Texture memory.
        /// </summary>
        public long[] texturesMemory;

        /// <summary>
        /// Total memory occupied by textures.
        /// </summary>
        public long totalTexturesMemory;

        private readonly StringBuilder _stringsBuilder;

        #endregion
    }
    #endregion
}
