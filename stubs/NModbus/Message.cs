/*
 * Stand-in for the NModbus library (namespaces Modbus, Modbus.Data, Modbus.IO, Modbus.Device,
 * Modbus.Message), which no package registry here serves. It holds only what this product calls
 * and speaks the real protocol: Modbus TCP, and RTU framing with CRC over a serial port or a TCP
 * stream.
 */
using System;
using System.Collections.ObjectModel;

namespace Modbus.Message
{
    /// <summary>
    /// A Modbus request or response: slave address and protocol data unit.
    /// </summary>
    public interface IModbusMessage
    {
        byte FunctionCode { get; set; }
        byte SlaveAddress { get; set; }
        byte[] ProtocolDataUnit { get; }
        void Initialize(byte[] frame);
    }
}

namespace Modbus.Data
{
    /// <summary>
    /// Registers built from bytes in network order (high byte first).
    /// </summary>
    public class RegisterCollection : Collection<ushort>
    {
        /// <summary>
        /// Two bytes a register, so an odd number of bytes is refused.
        /// </summary>
        public RegisterCollection(byte[] bytes)
        {
            if (bytes.Length % 2 != 0)
                throw new FormatException("An even number of bytes is needed.");
            for (int i = 0; i < bytes.Length; i += 2)
                Add((ushort)((bytes[i] << 8) | bytes[i + 1]));
        }

        public byte[] NetworkBytes
        {
            get
            {
                byte[] bytes = new byte[Count * 2];
                for (int i = 0; i < Count; i++)
                {
                    bytes[2 * i] = (byte)(this[i] >> 8);
                    bytes[2 * i + 1] = (byte)this[i];
                }
                return bytes;
            }
        }
    }
}

namespace Modbus
{
    /// <summary>
    /// The slave answered with an exception reply.
    /// </summary>
    public class SlaveException : Exception
    {
        public byte FunctionCode { get; }
        public byte SlaveExceptionCode { get; }

        public SlaveException(byte functionCode, byte exceptionCode)
            : base($"Slave exception {exceptionCode} to function code {functionCode}.")
        {
            FunctionCode = functionCode;
            SlaveExceptionCode = exceptionCode;
        }
    }
}
