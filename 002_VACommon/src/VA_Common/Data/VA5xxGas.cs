/*
 * Holds only two enumerations and no state. Values count from 0 in declaration order, so NH3,
 * placed after undef, is 15, and inserting or reordering entries renumbers stored values.
 */
using MvvmFoundation.Wpf;

namespace VA_Common.Data
{
    public class VA5xxGas : ObservableObject
    {
        public enum Medium
        {
            Gas,
            Steam,
            Liquid,
        }
        public enum Gas
        {
            Air,
            CO2,
            N2O,
            N2,
            O2,
            NG,
            Ar,
            He,
            H2,
            C3H8,
            CH4,
            Biogas,
            Customgas,
            Custommix,
            undef,
            NH3
        }

        public VA5xxGas()
        {
        }
    }
}
