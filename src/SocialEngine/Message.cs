/*
 * Serializable inbox message whose read-only properties name, message, type and count return the
 * fields p, m, t and c, so JSON must use the short keys.
 */
namespace SocialEngine
{
    using System;

    [Serializable]
    public class Message
    {
        public int id;
        public string p;
        public string m;
        public string t;

        public int c;

        public string name
        {
            get
            {
                return p;
            }
        }

        public string message
        {
            get
            {
                return m;
            }
        }

        public string type
        {
            get
            {
                return t;
            }
        }

        public int count
        {
            get
            {
                return c;
            }
        }
    }
}
