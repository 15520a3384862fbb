/*
 * Defines two abstract bases over Singleton<T> that only override its flags. Both return true for
 * isDontDestroy. SingletonSelfCreator also returns true for isLoadFromPrefab and passes the
 * subclass's PrefabPath out through GetPrefabPath.
 */
using UnityEngine;

namespace Services.Utilities
{
    public abstract class SingletonPersistent<T> : Singleton<T> where T : SingletonPersistent<T>
    {
        protected override bool isDontDestroy
        {
            get { return true; }
        }
    }

    public abstract class SingletonSelfCreator<T> : Singleton<T> where T : SingletonSelfCreator<T>
    {
        protected abstract string PrefabPath { get; }

        public override string GetPrefabPath
        {
            get { return PrefabPath; }
        }

        protected override bool isLoadFromPrefab
        {
            get { return true; }
        }

        protected override bool isDontDestroy
        {
            get { return true; }
        }
    }
}
