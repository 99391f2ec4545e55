/*
 * Base for pack operations that a coroutine can yield: MoveNext keeps it waiting until IsDone,
 * while Update advances the work and reports whether it continues.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using AssetBundlesWK;

namespace AssetBundlesWK
{
    public abstract class AssetBundleLoadOperationWK : IEnumerator
    {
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

        public abstract bool Update();

        public abstract bool IsDone();

        public void Reset()
        {}
    }

}
