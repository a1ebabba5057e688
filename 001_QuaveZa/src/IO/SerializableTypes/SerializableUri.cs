/*
 * Lets a Uri take part in XML serialization by storing it as text: the Uri field itself is
 * skipped, and ValueXml reads and writes its string form, with null passing through both ways.
 * Equality and hashing defer to the wrapped Uri, so a wrapper equals another wrapper or a bare Uri
 * with an equal value.
 */
using System;
using System.Xml.Serialization;


namespace QuaveZa.IO.SerializableTypes
    {
    public struct SerializableUri
        {
        [XmlIgnore]
        public Uri Value;

        /// <summary>
        /// The setter builds a Uri from the text, so a string that Uri cannot parse throws
        /// UriFormatException during deserialization.
        /// </summary>
        public string ValueXml
            {
            get
                {
                if (Value == null)
                    return null;
                return Value.ToString();
                }
            set
                {
                if (value == null)
                    { Value = null; return; }
                Value = new Uri (value);
                }
            }

        /// <summary>
        /// A struct local must have every field assigned before use; Value is the only field, so
        /// setting it is enough.
        /// </summary>
        public static implicit operator SerializableUri (Uri value)
            {
            SerializableUri result;
            result.Value = value;
            return result;
            }
        

        public SerializableUri (Uri uri)
            {
            Value = uri;
            }


        public override bool Equals (object obj)
            {
            if (obj is SerializableUri)
                return (this.Equals ((SerializableUri) obj));

            if (obj is Uri)
                return (this.Equals ((Uri) obj));

            return (false);
            }

        public bool Equals (Uri uri)
            {
            return (Object.Equals (Value, uri));
            }

        public bool Equals (SerializableUri uri)
            {
            return (Object.Equals (Value, uri.Value));
            }

        public override int GetHashCode()
            {
            // A null Value hashes to 0, which agrees with Equals, where two null values compare
            // equal.
            if (Value == null)
                return 0;
            return Value.GetHashCode();
            }

        public override string ToString()
            {
            if (Value == null)
                return "null";
            return Value.ToString();
            }
        }
    }
