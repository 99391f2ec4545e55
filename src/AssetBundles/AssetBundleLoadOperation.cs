using UnityEngine;
using System.Collections;

namespace AssetBundles
{
    /// <summary>
    /// Lets a load operation be yielded in a coroutine: MoveNext returns true until the subclass's
    /// IsDone reports completion.
    /// </summary>
    public abstract class AssetBundleLoadOperation : IEnumerator
    {
        public abstract bool Update();
        public abstract bool IsDone();

        public object Current
        {
            get
            {
                return null;
            }
        }

        public bool MoveNext()
        {
            return !IsDone();
        }

        public void Reset()
        {

        }
    }
}
