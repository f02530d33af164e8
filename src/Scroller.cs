/*
 * Holds the same data as Analog, under its own type and XML element name.
 */
using System;

namespace MW3
{
    [Serializable()]
    public class Scroller : Analog
    {
        public Scroller() { }
    }
}
