/*
 * Builds the About data for display. The constructor reads the entry assembly's version resource
 * and stores company, product name, product version and a fixed address text in AboutInfo, which
 * raises a change notification so bound views update.
 */
using MvvmFoundation.Wpf;
using FlowCalc.Model;
using FlowCalc.View;
using System.Windows;
using System;
using System.Diagnostics;
using System.Reflection;

namespace FlowCalc.ViewModel
{
    public class AboutVM : ObservableObject
    {
		#region Properties 

		/// <summary>
		/// Holds the about information which can be displayed by a view
		/// </summary>
		public About AboutInfo
		{
			get { return _AboutInfo; }
			set
			{
				_AboutInfo = value;
				// The string must match the property name exactly, or bindings to AboutInfo will
				// not refresh.
				RaisePropertyChanged("AboutInfo");
			}
		}
		private About _AboutInfo;

		#endregion


		#region Constructor

		public AboutVM() 
		{
            // This reads the startup executable's resource, not necessarily the assembly that
            // contains this class.
            FileVersionInfo fileVersion = FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly().Location);
            //FileVersion
            string CompanyName = fileVersion.CompanyName;
            string AppName = fileVersion.ProductName;
            // ProductVersion is used here, and it can differ from the FileVersion field of the
            // same resource.
            string version = fileVersion.ProductVersion;
            string adress = "Sample Company" + Environment.NewLine + "Example Street 1" + Environment.NewLine + "D-12345 Sampletown";

            this.AboutInfo = new About(CompanyName, AppName, version, adress);
		}
		#endregion
    }
}
