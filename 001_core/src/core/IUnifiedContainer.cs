using System;
using UnityEngine;

namespace core
{
    /// <summary>
    /// Holds a serialized reference to an engine object and gives it out as the interface T that the object
    /// implements. Result is null when no object is set or the object does not implement T.
    /// </summary>
    [Serializable]
    public class IUnifiedContainer<T>
    {
        [SerializeField]
        private UnityEngine.Object target;

        public T Result
        {
            get { return target is T result ? result : default(T); }
        }

        public UnityEngine.Object Object
        {
            get { return target; }
        }
    }
}
