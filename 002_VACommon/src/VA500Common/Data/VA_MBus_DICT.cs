using System;

namespace VA500Common.Data
{
    /// <summary>
    ///
    /// <para>
    /// SMBusBaud is a static class containing the MBus slave
    /// baudrate list and all specific baudrate handling for the VA.
    /// </para>
    ///
    /// <para>
    /// Function getBaudrateName translates the internal baud index 
    /// number to its string representation.
    /// </para>
    ///
    /// </summary>
    public static class SMBusBaud
    {
        /// var baudrates
        /// baudrate list provides all used baudrates
        /// on the current VA
        public static String[] baudrates =
        {
            "2400",
            "4800",
            "9600"
        };

    
        /// <summary>
        /// No bounds check; any index above 2 throws IndexOutOfRangeException.
        /// </summary>
        public static String getBaudrateName(UInt32 BaudIndex)
        {
            return baudrates[BaudIndex];
        }
        


    } //class SMBusBaud

    
    /// <summary>
    /// The array index is the medium code, so the order must stay fixed; the table holds 16
    /// entries, indexes 0 to 15.
    /// </summary>
    public static class SMBusMedium
    {
        /// var mediums
        /// list of hard- and software supported mediums
        /// for primary selection
        public static String[] mediums =
        {
            "Other",
            "Oil",
            "Electricity",
            "Gas",
            "Heat",
            "Steam",
            "Hot Water",
            "Water",
            "H.C.A.",
            "Compressed Air",
            "C.L.M. - in",
            "C.L.M. - out",
            "Hot Water Mode 2",
            "Water Mode 2",
            "Bus / System",
            "Reserved"
        };

        public static String getMediumName(UInt32 MediumIndex)
        {
            // Indexes of 16 or more throw IndexOutOfRangeException.
            return mediums[MediumIndex];
        }

    }


    ///
    /// list of MBus values
    /// staticly defined by name
    ///
    public static class SMBusValue
    {
        /// <summary>
        /// The position of each entry is its value index, so entries must not be reordered. The
        /// consumption value is split into two entries, one before and one after the decimal point.
        /// Entry 5 ends with a trailing space.
        /// </summary>
        public static String[] values =
        {
            "FLOW",
            "FLOW Min",
            "FLOW Max",
            "FLOW Average",
            "Consumption before dec. point",
            "Consumption after dec. point ",
            "Consumption Average",
            "Velocity",
            "Velocity Min",
            "Velocity Max",
            "Velocity Average",
            "Gas Temp",
            "Gas Temp Min",
            "Gas Temp Max",
            "Gas Temp Average"
        };

        public static String getValueName(UInt32 ValueIndex)
        {
            // Indexes of 15 or more throw IndexOutOfRangeException.
            return values[ValueIndex];
        }
    }
}
