using System;
using System.Xml.Serialization;

namespace QuaveZa.IO.SerializableTypes
{
	/// <summary>
	/// Wraps a TimeSpan so that XML serialization stores it as the long Ticks, because Value itself
	/// is XmlIgnore. Equality, hashing, ordering and text all go to the wrapped TimeSpan.
	/// </summary>
	public class SerializableTimeSpan
		: DeepCloneable<SerializableTimeSpan>, IComparable<SerializableTimeSpan>
    {
        private TimeSpan value;

        [XmlIgnore]
        public TimeSpan Value { get { return value; } set { this.value = value; } }

        public long Ticks
        {
            get { return Value.Ticks; }
            // Setting Ticks replaces the whole value: 10,000,000 ticks become one second.
            set { Value = new TimeSpan(value); }
        }

        /// <summary>
        /// Lets a TimeSpan be assigned wherever a SerializableTimeSpan is expected, creating a new
        /// wrapper each time.
        /// </summary>
        public static implicit operator SerializableTimeSpan(TimeSpan value)
        {
            return new SerializableTimeSpan { Value = value };
        }

        public override bool Equals(object obj)
        {
            // A SerializableTimeSpan argument goes to the Equals(T) inherited from ValueClass, and
            // a boxed TimeSpan to Equals(TimeSpan) below.
            if (obj is SerializableTimeSpan) return Equals((SerializableTimeSpan)obj);
            if (obj is TimeSpan) return Equals((TimeSpan)obj);

            return false;
        }
        public bool Equals(TimeSpan value)
        {
            return this.Value.Equals(value);
        }

        public override int GetHashCode()
        {
            return Value.GetHashCode();
        }

        public override string ToString()
        {
            return Value.ToString();
        }

        #region IComparable<SerializableTimeSpan> メンバ

        public int CompareTo(SerializableTimeSpan other)
        {
            return Value.CompareTo(other.Value);
        }

        #endregion

    }
	
}
