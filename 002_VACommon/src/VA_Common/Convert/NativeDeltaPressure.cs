/*
 * Binds the functions of a native pressure-difference calculation library through P/Invoke with
 * the cdecl convention. CreateDeltaPressureCalc returns an opaque instance pointer, and every
 * other function takes that pointer as its first argument. SetCalcMethod can be applied to the
 * instance before the calculations, and DeleteDeltaPressureCalc releases it. Nothing here frees an
 * instance automatically, so the caller owns the pointer, must delete it exactly once and must not
 * use it afterwards.
 */
using System;
using System.Runtime.InteropServices;

namespace VA_Common.Convert
{
    public static class NativeDeltaPressure
    {
            /// <summary>
            /// The discharge default of 1.0 is filled in by the C# compiler at each call site, so
            /// the native side always receives three arguments.
            /// </summary>
            [DllImport("DeltaPressureCalcLib.dll", CallingConvention = CallingConvention.Cdecl)]
            public static extern IntPtr CreateDeltaPressureCalc(float nozzleDiameter, float throatDiameter, float discharge = 1.0f);
            [DllImport("DeltaPressureCalcLib.dll", CallingConvention = CallingConvention.Cdecl)]
            public static extern float CalcMassFlow(IntPtr instance, float RsAir, float Pabs, float Temp, float dP);
            [DllImport("DeltaPressureCalcLib.dll", CallingConvention = CallingConvention.Cdecl)]
            public static extern void DeleteDeltaPressureCalc(IntPtr instance);
            [DllImport("DeltaPressureCalcLib.dll", CallingConvention = CallingConvention.Cdecl)]
            public static extern float CalcDensity(IntPtr instance, float Rs, float Pabs, float Temp);
            [DllImport("DeltaPressureCalcLib.dll", CallingConvention = CallingConvention.Cdecl)]
            public static extern float CalcMassFlowBasic(IntPtr instance, float RsAir, float Pabs, float Temp, float dP);
            [DllImport("DeltaPressureCalcLib.dll", CallingConvention = CallingConvention.Cdecl)]
            public static extern float CalcMassFlowVenturi(IntPtr instance, float RsAir, float Pabs, float Temp, float dP);
            [DllImport("DeltaPressureCalcLib.dll", CallingConvention = CallingConvention.Cdecl)]
            public static extern float CalcVelocity_dPTip(IntPtr instance, float RsAir, float Pabs, float Temp, float dP);
            [DllImport("DeltaPressureCalcLib.dll", CallingConvention = CallingConvention.Cdecl)]
            public static extern float CalcMassFlow_dPTipV2(IntPtr instance, float RsAir, float Pabs, float Temp, float dP);
            [DllImport("DeltaPressureCalcLib.dll", CallingConvention = CallingConvention.Cdecl)]
            public static extern float CalcMassFlow_dPTip(IntPtr instance, float RsAir, float Pabs, float Temp, float dP);
            [DllImport("DeltaPressureCalcLib.dll", CallingConvention = CallingConvention.Cdecl)]
            public static extern float Calc_dP_from_MassFlow(IntPtr instance, float RsAir, float Pabs, float Temp, float massFlow);
            [DllImport("DeltaPressureCalcLib.dll", CallingConvention = CallingConvention.Cdecl)]
            public static extern float GetGasFactorComparedToAir(IntPtr instance, float RsAir, float RsGasX);
            [DllImport("DeltaPressureCalcLib.dll", CallingConvention = CallingConvention.Cdecl)]
            public static extern float ConvertMassFlowToVolumeFlow(IntPtr instance, float massFlow, float gasDensity);
            /// <summary>
            /// The native function returns a one-byte boolean. Without I1 the marshaler would read
            /// a four-byte Win32 BOOL and could treat stray bytes as true.
            /// </summary>
            [DllImport("DeltaPressureCalcLib.dll", CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.I1)]
            public static extern bool IsVenturi(IntPtr instance);
            /// <summary>
            /// nuint is passed at pointer width, four bytes in a 32-bit process and eight in a
            /// 64-bit one, so the native parameter must have the matching size.
            /// </summary>
            [DllImport("DeltaPressureCalcLib.dll", CallingConvention = CallingConvention.Cdecl)]
            public static extern void SetCalcMethod(IntPtr instance, nuint method);

    }
}
