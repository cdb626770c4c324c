namespace MathExtension
{
    /// <summary>
    /// A current value kept between 0 and a maximum (hit points, genius points). Add and
    /// IncreaseMax tell their listeners the change asked for and the change actually made, so a
    /// hit on empty hit points arrives as (-2, 0). SetValue sets both silently.
    /// </summary>
    public class ValueClampMax
    {
        public delegate void ValueChangedDelegate(int value, int change);

        public event ValueChangedDelegate HandleValueChanged;
        public event ValueChangedDelegate HandleMaximumChanged;

        private int _current;
        private int _max;

        public ValueClampMax(int current, int max)
        {
            SetValue(current, max);
        }

        public int Current
        {
            get { return _current; }
        }

        public int Max
        {
            get { return _max; }
        }

        public void SetValue(int current, int max)
        {
            _max = max;
            _current = Clamp(current);
        }

        /// <summary>Adds value, clamped to 0..Max, and returns the change actually made.</summary>
        public int Add(int value)
        {
            int old = _current;
            _current = Clamp(_current + value);
            int change = _current - old;
            if (HandleValueChanged != null)
            {
                HandleValueChanged(value, change);
            }
            return change;
        }

        /// <summary>Raises the maximum (Current stays; a lower maximum clamps it).</summary>
        public void IncreaseMax(int value)
        {
            _max += value;
            _current = Clamp(_current);
            if (HandleMaximumChanged != null)
            {
                HandleMaximumChanged(value, value);
            }
        }

        private int Clamp(int value)
        {
            return value < 0 ? 0 : (value > _max ? _max : value);
        }

        public override string ToString()
        {
            return _current + "/" + _max;
        }
    }
}
