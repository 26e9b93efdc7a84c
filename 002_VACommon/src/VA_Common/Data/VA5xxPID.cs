/*
 * Chooses controller settings from a hardware version and a code signature. It writes them into a
 * caller-supplied SCtrSettings and reports whether a match was found. Version 300 and above uses
 * one table and anything lower uses another, and several signatures appear in both with different
 * values.
 */
using System;
using VA_Common;
using VA_Common.Data;
using VA500_ModbusLib;

namespace VA_Common.Data
{
    public static class VA5xxPID
    {
        /// <summary>
        /// Returns true only when the signature is listed in the table for that version. Otherwise
        /// it returns false without touching pid, so the caller keeps whatever values it passed in.
        /// </summary>
        public static bool GetPID(int HwVers, UInt32 u32CodeSig, ref SCtrSettings pid)
        {
            bool result = true;

            // Example: HwVers 300 with signature 44443343 sets P 5, I 10, D 0 and dTH 8, while
            // HwVers 299 with the same signature returns false.
            if (HwVers >= 300)
            {
                switch (u32CodeSig)
                {
                    case 11111114:
                    case 78219978:
                        pid.P = 15;
                        pid.I = 33;
                        pid.D = 0;
                        pid.dTH = 20;
                        break;
                    case 44443343:
                    case 44444447:
                        {
                            pid.P = 5;
                            pid.I = 10;
                            pid.D = 0;
                            pid.dTH = 8;
                            break;
                        }
                    default:
                        result = false; break;
                }
            }
            else
            {
                switch (u32CodeSig)
                {
                    case 11111111:
                    case 11111114:
                    case 78219975:
                    case 78219978:
                    case 122664419:
                    case 145328839:
                    case 145328849:
                        pid.P = 5;
                        pid.I = 5;
                        pid.D = 0;
                        pid.dTH = 20;
                        break;
                    #region
                    case 11101111:
                    case 145318849:
                        pid.P = 5;
                        pid.I = 5;
                        pid.D = 0;
                        pid.dTH = 10;
                        break;
                    #endregion

                    // In this lower table, 44444447 gets P 40, I 23, D 15 and dTH 15, whereas
                    // version 300 and above gives it P 5, I 10, D 0 and dTH 8.
                    case 44444444:
                    case 44444447:
                        {
                            pid.P = 40;
                            pid.I = 23;
                            pid.D = 15;
                            pid.dTH = 15;
                            break;
                        }
                    case 44404444:
                        {
                            pid.P = 180;
                            pid.I = 27;
                            pid.D = 0;
                            pid.dTH = 7;
                            break;
                        }
                    default:
                        result = false; break;
                }
            }
            return result;
        }

    }
}
