/*
 * Packs and unpacks 32-bit integers and floats in register arrays. A 32-bit value takes two
 * registers, the high word first (WordOrder HiLoFirst).
 */
using System;

namespace CS_ModBusLib
{
    public enum eMbWordOrder
    {
        /// <summary>
        /// High word at the lower register, as the sensors send it.
        /// </summary>
        HiLoFirst
    }

    public class ModbusDataConvert
    {
        public eMbWordOrder WordOrder { get; set; } = eMbWordOrder.HiLoFirst;

        /// <summary>
        /// Reads the 32-bit value at index and moves index on by two.
        /// </summary>
        public uint RdU32(ushort[] data, ref int index)
        {
            uint first = data[index++];
            uint second = data[index++];
            return (first << 16) | second;
        }

        /// <summary>
        /// Reads the float with the bit pattern of the 32-bit value at index.
        /// </summary>
        public float RdFloat(ushort[] data, ref int index)
        {
            return BitConverter.ToSingle(BitConverter.GetBytes(RdU32(data, ref index)), 0);
        }

        /// <summary>
        /// Writes the 32-bit value at index and moves index on by two.
        /// </summary>
        public void WrU32(ref ushort[] data, ref int index, uint value)
        {
            data[index++] = (ushort)(value >> 16);
            data[index++] = (ushort)value;
        }

        public void WrFloat(ref ushort[] data, ref int index, float value)
        {
            WrU32(ref data, ref index, BitConverter.ToUInt32(BitConverter.GetBytes(value), 0));
        }
    }
}
