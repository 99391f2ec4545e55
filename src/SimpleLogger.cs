/*
 * Accumulates log text in memory under a section name and writes it out on demand through
 * DebugUtils.DumpToFile.
 */
using System.Text;

public class SimpleLogger
{
    #region Fields

    private string _sectionName;
    private readonly StringBuilder _builder;

    #endregion Fields

    #region Properties

    public string SectionName
    {
        get { return _sectionName; }
        set { _sectionName = value; }
    }

    #endregion Properties

    #region Methods

    public SimpleLogger()
    {
        _sectionName = string.Empty;
        _builder = new StringBuilder();
    }

    public SimpleLogger(string sectionName)
    {
        _sectionName = sectionName;
        _builder = new StringBuilder();
    }

    public void AddToLogFormat(string format, params string[] values)
    {
        // values are passed as the format arguments, so the placeholders {0}, {1} take them in
        // order.
        _builder.AppendFormat(format, values);
    }

    public void AddToLog(string text)
    {
        _builder.Append(text);
    }

    public void Dump()
    {
        // Dump leaves the buffer intact; call Clear to start a fresh log.
        DebugUtils.DumpToFile(_sectionName, _builder.ToString(), true);
    }

    public void Clear()
    {
        RefToUriUtils.Clear(_builder);
    }

    #endregion Methods
}
