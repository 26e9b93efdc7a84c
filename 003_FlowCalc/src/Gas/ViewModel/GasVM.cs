/*
 * Returns the same static list that data.LoadGasList clears and refills, not a copy, so each
 * reload shows here.
 */
using System.Collections.Generic;
using FlowCalc.Gas.Data;
using MvvmFoundation.Wpf;

namespace FlowCalc.Gas.ViewModel
{
    /// <summary>
    /// The standard gas table.
    /// </summary>
    public class GasVM : ObservableObject
    {
        public List<GasData> GasList
        {
            get { return data.GasList; }
        }
    }
}
