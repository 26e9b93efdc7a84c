/*
 * A request with a function code of the device's own, laid out like a write of multiple
 * registers: start address, register count, byte count and the registers.
 */
using System;
using Modbus.Data;
using Modbus.Message;

namespace CS_ModBusLib
{
    public class ModbusCustomMes : IModbusMessage
    {
        private byte[] _data = new byte[0];

        public ModbusCustomMes() { }

        public ModbusCustomMes(byte functionCode, byte slaveAddress, ushort startAddress, RegisterCollection data)
        {
            FunctionCode = functionCode;
            SlaveAddress = slaveAddress;
            byte[] bytes = data.NetworkBytes;
            _data = new byte[5 + bytes.Length];
            _data[0] = (byte)(startAddress >> 8);
            _data[1] = (byte)startAddress;
            _data[2] = (byte)(data.Count >> 8);
            _data[3] = (byte)data.Count;
            _data[4] = (byte)bytes.Length;
            bytes.CopyTo(_data, 5);
        }

        public byte FunctionCode { get; set; }
        public byte SlaveAddress { get; set; }

        public byte[] ProtocolDataUnit
        {
            get
            {
                byte[] pdu = new byte[_data.Length + 1];
                pdu[0] = FunctionCode;
                _data.CopyTo(pdu, 1);
                return pdu;
            }
        }

        /// <summary>
        /// Takes a received frame: slave address, function code and data.
        /// </summary>
        public void Initialize(byte[] frame)
        {
            SlaveAddress = frame[0];
            FunctionCode = frame[1];
            _data = new byte[frame.Length - 2];
            Array.Copy(frame, 2, _data, 0, _data.Length);
        }
    }
}
