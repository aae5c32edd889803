namespace core
{
    /// <summary>
    /// A simple mutable data box.
    ///
    /// Meant for storing values without affecting a reference.
    /// </summary>
    /// <typeparam name="T">The type of the data. Cannot be null.</typeparam>
    public class Box<T> where T : struct
    {
        /// <summary>
        /// Creates a new mutable data box.
        /// </summary>
        /// <param name="value">The data to store.</param>
        public Box(T value)
        {
            this.value = value;
        }

        /// <summary>Represents a method to act when the data is changed.</summary>
        public delegate void OnChanged();

        /// <summary>The event to corry out when the Value is changed.</summary>
        public event OnChanged onChanged;

        /// <summary>
        /// The data itself. If you change this, onChanged is invoked.
        /// </summary>
        public T Value
        {
            set
            {
                // onChanged fires on every set, even when the new value equals the old one.
                this.value = value;

                // The event is null when nothing has subscribed.
                if (onChanged != null)
                {
                    onChanged();
                }
            }

            get { return this.value; }
        }

        /// <summary>
        /// Shorthand conversion to Value.
        /// </summary>
        /// <param name="box">The box.</param>
        public static implicit operator T(Box<T> box)
        {
            // Converting a null box throws a NullReferenceException.
            return box.Value;
        }

        /// <summary>
        /// Keeping the struct in a class lets several owners share one value and see each other's
        /// changes.
        /// </summary>
        private T value;
    }
}
