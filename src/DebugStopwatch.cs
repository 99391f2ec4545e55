/*
 * Times nested code sections and collects the results as indented text. Start pushes a new
 * InnerTimer onto a stack of open timers and also records it in a list kept in start order. Stop
 * stops and pops the most recent timer, so Start and Stop calls must pair up like brackets,
 * innermost first. Nesting depth at Start becomes the timer's indentation. Dump joins every
 * recorded timer's text one per line and sends it to the console helper or a new timestamped log
 * file, and Reset clears both lists and the frame counter.
 */
using System.Collections.Generic;

using System.Linq;

using UnityEngine;



public class DebugStopwatch

{

    /// <summary>
    /// One timed section, holding its start time, elapsed seconds and indentation depth; its text
    /// is built once and then cached.
    /// </summary>
    public class InnerTimer

    {

        private const string TimerMessageFormat = "{0}{1} took {2}s";

        private const string TimerPrintMessageFormat = "<color={0}>{1]</color>";

        private const string DefaultColor = "yellow";

        private const string DefaultIdentationSymbol = "\t";



        private float _startTime;

        /// <summary>
        /// Seconds between the last Start and Stop; stays 0 until Stop runs.
        /// </summary>
        private float _diff;



        private readonly int _id;

        private readonly int _parentId;

        private readonly int _frameNumber;

        /// <summary>
        /// Number of indentation symbols put before the text, equal to the nesting depth when the
        /// timer was created.
        /// </summary>
        private readonly int _identation;

        private readonly string _color;

        private readonly string _name;

        private readonly bool _printInConsole;



        private string _text;



        public InnerTimer(string name, int frameNumber, int identation, int id, int parentId = -1, bool autoStart = false, string color = DefaultColor, bool printInConsole = false)

        {

            _name = name;

            _id = id;

            _parentId = parentId;

            _color = color;

            _printInConsole = printInConsole;

            _frameNumber = frameNumber;

            _identation = identation;

            // Without autoStart the start time stays 0 until Start is called.
            if (autoStart)

            {

                _startTime = Time.realtimeSinceStartup;

            }

        }



        public void Start()

        {

            _startTime = Time.realtimeSinceStartup;

        }



        public void Stop()

        {

            // Time.realtimeSinceStartup is not affected by time scale, so pausing or slowing game
            // time does not change the measurement.
            _diff = Time.realtimeSinceStartup - _startTime;

        }



        public override string ToString()

        {

            // Text is cached on the first call, so a later Stop does not change it; e.g. depth 2,
            // name "Load" and 0.5s give two tabs followed by "Load took 0.5s".
            if (string.IsNullOrEmpty(_text))

            {

                _text = string.Format(TimerMessageFormat, DebugUtils.FillString(DefaultIdentationSymbol, _identation), _name, _diff);

            }



            // Logs on every ToString call, not only the first.
            if (_printInConsole)

            {

                Debug.Log(_text);

            }



            return _text;

        }



        public int GetId()

        {

            return _id;

        }



        public int GetDiff()

        {

            return (int)_diff;

        }

    }



    private const int DefaultParentId = -1;

    private const string DefaultString = "";

    private const string LinesSeparator = "\n";

    private const string SectionName = "DebugTimer";



    /// <summary>
    /// Every timer started since the last Reset, in start order, so Dump reports closed and
    /// still-open sections alike.
    /// </summary>
    private readonly List<InnerTimer> _timers = new List<InnerTimer>();

    /// <summary>
    /// Stack of running timers; the last element is the innermost open section.
    /// </summary>
    private readonly List<InnerTimer> _queue = new List<InnerTimer>();



    private int framesCount;



    /// <summary>
    /// Timers store framesCount - 1, so sections started after the first StartFrame record frame 0.
    /// </summary>
    public void StartFrame()

    {

        framesCount++;

    }



    public void Start(string name = DefaultString)

    {

        int queueCount = _queue.Count;

        // A timer's parent is the innermost open timer, or -1 at top level.
        int parentId = queueCount <= 0 ? DefaultParentId : _queue[queueCount - 1].GetId();

        // Depth equals the number of open timers, so a Start inside one open section gets one tab.
        InnerTimer timer = new InnerTimer(name, framesCount - 1, queueCount, _timers.Count, parentId);

        _timers.Add(timer);

        _queue.Add(timer);

        // Timing starts only after the list bookkeeping, so that work is not counted in the
        // measurement.
        timer.Start();

    }



    public DebugStopwatch Stop()

    {

        // Calling Stop with no open timer makes lastIndex -1, and the list indexer throws.
        int lastIndex = _queue.Count - 1;

        _queue[lastIndex].Stop();

        _queue.RemoveAt(lastIndex);

        // Returns this so a dump can be chained, as in Stop().Dump().
        return this;

    }



    public void Dump(bool toConsole = false)

    {

        // An unseeded Aggregate throws on an empty sequence, so this early return is required.
        if (_timers.Count == 0)

        {

            return;

        }



        string dump = _timers.Select(timer => timer.ToString()).Aggregate((whole, next) => whole + LinesSeparator + next);

        if (toConsole)

        {

            DebugUtils.Log(dump, Color.yellow);

        }

        else

        {

            // newFile is true, so every dump goes to its own file named with the section and
            // timestamps.
            DebugUtils.DumpToFile(SectionName, dump, true);

        }

    }



    public void Reset()

    {

        _timers.Clear();

        _queue.Clear();

        framesCount = 0;

    }

}
