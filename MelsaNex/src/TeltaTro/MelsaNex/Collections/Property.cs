namespace TeltaTro.MelsaNex.Collections
{
    /// <summary>
    /// One value of the layer control's model; setting a different value makes it dirty.
    /// </summary>
    public class Property<T> : Observable
    {
        private T _value;

        public Property()
        {
        }

        public Property(T value)
        {
            _value = value;
        }

        public T Value
        {
            get { return _value; }
            set
            {
                if (!Equals(_value, value))
                {
                    _value = value;
                    Dirty = true;
                }
            }
        }

        public override void Merge(Observable source)
        {
            Value = ((Property<T>)source).Value;
        }
    }
}
