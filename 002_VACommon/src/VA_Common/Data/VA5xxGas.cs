/*
 * Holds only two enumerations and no state. Values count from 0 in declaration order, so NH3,
 * placed after undef, is 15, and inserting or reordering entries renumbers stored values.
 */
using MvvmFoundation.Wpf;

namespace VA_Common.Data
{
    /// <summary>
    /// gas types available on VA card
    /// </summary>
    public class VA5xxGas : ObservableObject
    {
        public enum Medium
        {
            Gas,
            Steam,
            Liquid,
        }
        /// <summary>
        /// 0 = Air
        /// 1 = CO2
        /// 2 = N2O
        /// 3 = N2
        /// 4 = O2
        /// 5 = NatGas
        /// 6 = Argon
        /// 7 = Helium
        /// 8 = Hydrogen
        /// 9 = propan
        /// 10 = methan
        /// 11 = biogas
        /// 12 = Gas Custom
        /// 13 = Gas Custom-Mix
        /// </summary>
        public enum Gas
        {
            Air,
            CO2,
            N2O,
            N2,
            O2,
            NG, //NatGas
            Ar,//Argon
            He, //Helium
            H2, //Hydrogen
            C3H8, //propan
            CH4, //methan
            Biogas, //biogas 
            Customgas, //Gas-Custom 
            Custommix, //Gas-Custom-Mix
            /// <summary>
            /// undef has the value 14 and is not one of the selectable gases listed above.
            /// </summary>
            undef,
            NH3
        }

        public VA5xxGas()
        {
        }
    }
}
