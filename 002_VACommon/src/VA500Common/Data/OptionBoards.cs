/*
 * Describes an option board with up to two 4–20 mA output channels, each a separate mA_4_20
 * object, together with the channel count, an analog error selection and a test current. The
 * constructor creates both channel objects whatever NoCh says. CH1_4_20 and CH2_4_20 therefore
 * stay non-null until a setter replaces them.
 */
using MvvmFoundation.Wpf;

namespace VA500Common.Data
{
    public class OptionBoards : ObservableObject
    {
        public enum eAnalogError { ErrorLimits, ErrorHighLimit, ErrorLowLimit }

        //------------------------------------------------------------------
        /// <summary>
        /// noCh represents ch available on Card;
        /// 0 => no Option
        /// 1 => 1 ch
        /// 2 => 2 ch
        /// </summary>
        private uint _NoCh;

        public uint NoCh
        {
            get { return _NoCh; }
            set { _NoCh = value;
                RaisePropertyChanged("NoCh");
            }
        }

        //------------------------------------------------------------------
        private mA_4_20 _CH1_4_20;

        /// <summary>
        /// Setting a channel swaps in a whole new object; the notification lets bindings that go
        /// through the CH1_4_20 path pick up the new instance.
        /// </summary>
        public mA_4_20 CH1_4_20
        {
            get { return _CH1_4_20; }
            set { _CH1_4_20 = value;
            RaisePropertyChanged("CH1_4_20");
            }
        }
        //------------------------------------------------------------------
        private mA_4_20 _CH2_4_20;

        public mA_4_20 CH2_4_20
        {
            get { return _CH2_4_20; }
            set { _CH2_4_20 = value;
            RaisePropertyChanged("CH2_4_20");
            }
        }

        //------------------------------------------------------------------

        private eAnalogError _ErrorIdx;

        /// <summary>
        /// A new OptionBoards starts at ErrorLimits, because it is the enum's first member and the
        /// field's default is 0.
        /// </summary>
        public eAnalogError ErrorIdx
        {
            get { return _ErrorIdx; }
            set 
            { 
                _ErrorIdx = value;
                RaisePropertyChanged("ErrorIdx");
            }
        }

        private float _Set4_20mA_Test_I;

        public float Set4_20mA_Test_I
        {
            get { return _Set4_20mA_Test_I; }
            set
            {
                _Set4_20mA_Test_I = value;
                RaisePropertyChanged("Set4_20mA_Test_I");
            }
        }

        

        public OptionBoards()
        {
            // The fields are set directly, so no change notification fires during construction.
            _CH1_4_20 = new mA_4_20();
            _CH2_4_20 = new mA_4_20();
        }
        
    }
}
