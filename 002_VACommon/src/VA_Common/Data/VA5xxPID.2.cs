using VA500_ModbusLib;

namespace VA_Common.Data
{
    /// <summary>
    /// static data container class for PIDs
    /// </summary>
    public static class VA5xxPID
    {
        /// <summary>
        /// Sets the PID parameters for the given hardware version
        /// and code signature
        /// </summary>
        /// <param name="HwVers"></param>
        /// <param name="u32CodeSig"></param>
        /// <param name="pid"></param>
        /// <returns>false if no PID parameters are defined for the code signature</returns>
        public static bool GetPID(int HwVers, uint u32CodeSig, ref SCtrSettings pid)
        {
            // Only changes pid on a true result; when false is returned, pid is left exactly as
            // the caller passed it.
            bool b_retVal = true;

            // Hardware version 300 and above uses its own table; the same code signature can give
            // different gains on older hardware, for example 44444447.
            if (HwVers >= 300)
            {
                switch (u32CodeSig)
                {
                    case 11111114:
                    case 78219978:
                        pid.P = 5;
                        pid.I = 13;
                        pid.D = 0;
                        pid.dTH = 20;
                        break;

                    case 44444447:// C020
                        pid.P = 150;
                        pid.I = 100;
                        pid.D = 0;
                        pid.dTH = 8;
                        break;

                    default:
                        // Leaves pid untouched and reports that the signature is unknown.
                        return false;
                }
            }
            else
            {
                switch (u32CodeSig)
                {
                    // All six signatures in this group share one set of gains.
                    case 11111111: //Global BZ5
                    case 11111114: //VA540 BZ5
                    case 78219975: // BZ5
                    case 78219978: // BZ5 SIC
                    case 145328839: //Global BZ5
                    case 145328849: //Global BZ5
                        pid.P = 15;
                        pid.I = 13;
                        pid.D = 5;
                        pid.dTH = 20;
                        break;

                    case 11101111: //BZ1_New HighFlow
                    case 145318849: //BZ1 New HighFlow
                            pid.P = 20;
                            pid.I = 15;
                            pid.D = 5;
                            pid.dTH = 10;
                            break;

                    case 44444444:// C030
                    case 44444447:// C020
                        pid.P = 40;
                        pid.I = 23;
                        pid.D = 15;
                        pid.dTH = 15;
                        break;

                    case 44404444:
                        pid.P = 180;
                        pid.I = 27;
                        pid.D = 0;
                        pid.dTH = 7;
                        break;

                    default:
                        return false;
                } //switch (u32CodeSig)
            } //else

            return b_retVal;
        } //public static bool GetPID(int HwVers, uint u32CodeSig, ref SCtrSettings pid)
    }
}
