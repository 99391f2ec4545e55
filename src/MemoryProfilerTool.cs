/*
 * Compares two keyed snapshots by walking both key arrays in step, like a merge, and sorts each
 * key into matched, new-only or old-only lists. KeysValuesSequence is a cursor over parallel key
 * and value arrays. FreezeOnce rewinds a side that must not advance, so its element is read again
 * on the next pass. Each result is an OutValue that prints as its sign followed by its key.
 */
using System;

public class OutValue<OT1, OT2>
{
    public OT1 key;
    public OT2 value;
    public char operation;

    public override string ToString()
    {
        return string.Format(StringFormat, operation, key);
    }

    private const string StringFormat = "{0}{1}";
}

public class ProfilerMergeAlgorithm<T1, T2> where T1 : IComparable
{
    public ProfilerMergeAlgorithm(
        T1[] keysFrom,
        T2[] valuesFrom,
        T1[] keysTo,
        T2[] valuesTo)
    {
        _from = new KeysValuesSequence<T1, T2>(keysFrom, valuesFrom);
        _to = new KeysValuesSequence<T1, T2>(keysTo, valuesTo);
    }

    /// <summary>
    /// Needs both key arrays sorted ascending by CompareTo, or keys are misclassified. Returns
    /// merged (= and +), new (+), missing (-) and original (=) in that order. For example, from
    /// [1,3] and to [2,3] give 1 missing, then 2 new, then 3 matched, so merged is [+2, =3].
    /// </summary>
    public Tuple<OutValue<T1, T2>[], OutValue<T1, T2>[], OutValue<T1, T2>[], OutValue<T1, T2>[]> Calculate()
    {
        var mergedKeys = new System.Collections.Generic.List<OutValue<T1, T2>>();
        var missingKeys = new System.Collections.Generic.List<OutValue<T1, T2>>();
        var newKeys = new System.Collections.Generic.List<OutValue<T1, T2>>();
        var orignalKeys = new System.Collections.Generic.List<OutValue<T1, T2>>();

        bool fromNext = _from.Next();
        bool toNext = _to.Next();

        while (fromNext || toNext)
        {
            var oldKey = _from.Key;
            var oldValue = _from.Value;
            var newKey = _to.Key;


            // compare < 0 means the new side's key is smaller than the old one, so it is new.
            // compare > 0 means the old key is absent from the new side. Once one side runs out,
            // the other side's remaining keys all take ut or ot.
            int compare = (fromNext && toNext) ? newKey.CompareTo(oldKey) : 0;
            bool ut = (!fromNext) || (compare < 0);
            bool ot = (!toNext) || (compare > 0);
            bool eq = (fromNext && toNext) && (oldKey.Equals(newKey));

            if (eq)
            {
                // A match keeps the old side's value, not the new one.
                mergedKeys.Add(new OutValue<T1, T2> { key = oldKey, value = oldValue, operation = '=' });
                orignalKeys.Add(new OutValue<T1, T2> { key = oldKey, value = oldValue, operation = '=' });
            }
            else if (ot)
            {
                // Only the old side moves on, so the new key is compared again with the next old
                // key.
                if(toNext)
                    _to.FreezeOnce();

                missingKeys.Add(new OutValue<T1, T2> { key = oldKey, value = oldValue, operation = '-' });
            }
            else if (ut)
            {
                if (fromNext)
                    _from.FreezeOnce();

                var val = _to.Value;

                newKeys.Add(new OutValue<T1, T2> { key = newKey, value = val, operation = '+' });
                mergedKeys.Add(new OutValue<T1, T2> { key = newKey, value = val, operation = '+' });
            }

            fromNext = _from.Next();
            toNext = _to.Next();
        }

        return new Tuple<OutValue<T1, T2>[], OutValue<T1, T2>[], OutValue<T1, T2>[], OutValue<T1, T2>[]>(
            mergedKeys.ToArray(),
            newKeys.ToArray(),
            missingKeys.ToArray(),
            orignalKeys.ToArray());
    }

    private class KeysValuesSequence<ST1, ST2>
    {
        public ST1 Key { get { return _key; } }
        public ST2 Value { get { return _value; } }
        public ST1[] Keys { get { return _keys; } }
        public ST2[] Values { get { return _values; } }

        public KeysValuesSequence(ST1[] keys, ST2[] values)
        {
            _keys = keys;
            _values = values;
            _length = keys.Length;
        }

        public bool Next()
        {
            if (_pointer < _length)
            {
                _key = _keys[_pointer];
                // Values are read at the same index as keys, so the values array must be at least
                // as long as the keys array.
                _value = _values[_pointer++];
                return true;
            }

            _key = default(ST1);
            _value = default(ST2);
            return false;
        }

        public void FreezeOnce()
        {
            // Steps back one so the next Next() returns this element again. Callers only freeze a
            // side whose last Next() returned true, so the pointer is above zero.
            _pointer = (_pointer > 0) ? --_pointer : _pointer;
        }

        private readonly ST1[] _keys;
        private readonly ST2[] _values;
        private readonly int _length;
        private int _pointer;
        private ST1 _key;
        private ST2 _value;
    }

    private readonly KeysValuesSequence<T1, T2> _from;
    private readonly KeysValuesSequence<T1, T2> _to;
}

public class Tuple<T1, T2>
{
    public Tuple(T1 first, T2 second)
    {
        _first = first;
        _second = second;
    }

    public T1 Frist { get { return _first; } }
    public T2 Second { get { return _second; } }

    private readonly T1 _first;
    private readonly T2 _second;
}

public class Tuple<T1, T2, T3> : Tuple<T1, T2>
{
    public Tuple(T1 first, T2 second, T3 third) :
        base(first, second)
    {
        _third = third;
    }

    public T3 Third { get { return _third; } }

    private readonly T3 _third;
}

public class Tuple<T1, T2, T3, T4> : Tuple<T1, T2, T3>
{
    public Tuple(T1 first, T2 second, T3 third, T4 forth) :
        base(first, second, third)
    {
        _forth = forth;
    }

    public T4 Forth { get { return _forth; } }

    private readonly T4 _forth;
}
