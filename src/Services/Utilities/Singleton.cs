using UnityEngine;

namespace Services.Utilities
{
    /// <summary>
    /// One instance of T: the first that wakes becomes Instance and later ones are destroyed.
    /// Reading Instance when none exists finds one in the scene, else creates it (from the prefab
    /// at GetPrefabPath when isLoadFromPrefab).
    /// </summary>
    public abstract class Singleton<T> : MonoBehaviour where T : Singleton<T>
    {
        private static T _instance;

        public static T Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType<T>();
                }
                if (_instance == null)
                {
                    Create();
                }
                return _instance;
            }
        }

        protected virtual bool isDontDestroy
        {
            get { return false; }
        }

        protected virtual bool isLoadFromPrefab
        {
            get { return false; }
        }

        public virtual string GetPrefabPath
        {
            get { return null; }
        }

        private static void Create()
        {
            // Made inactive first, so its settings can be read before it wakes.
            var holder = new GameObject(typeof(T).Name);
            holder.SetActive(false);
            var created = holder.AddComponent<T>();
            if (created.isLoadFromPrefab)
            {
                var prefab = Resources.Load<GameObject>(created.GetPrefabPath);
                Destroy(holder);
                _instance = Instantiate(prefab).GetComponent<T>();
            }
            else
            {
                _instance = created;
                holder.SetActive(true);
            }
        }

        protected virtual void Awake()
        {
            if (_instance != null && _instance != this)
            {
                Destroy(gameObject);
                return;
            }
            _instance = (T)this;
            if (isDontDestroy)
            {
                DontDestroyOnLoad(gameObject);
            }
            OnInstanceAwake();
        }

        /// <summary>
        /// Awake of the instance that is kept; a duplicate that destroys itself never runs it.
        /// </summary>
        protected virtual void OnInstanceAwake()
        {
        }
    }
}
