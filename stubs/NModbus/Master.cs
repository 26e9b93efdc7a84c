/*
 * Stand-in for NModbus (see Message.cs): the masters.
 */
using System;
using System.IO.Ports;
using System.Net.Sockets;
using Modbus.IO;
using Modbus.Message;

namespace Modbus.Device
{
    /// <summary>
    /// Reads and writes holding registers and sends custom messages; one request at a time.
    /// </summary>
    public abstract class ModbusMaster
    {
        private readonly object _sync = new object();

        /// <summary>
        /// Unlike NModbus, whose masters are disposable and close their transport when disposed,
        /// this stub's master has no Dispose, so the caller closes the serial port or TCP client
        /// itself.
        /// </summary>
        protected ModbusMaster(ModbusTransport transport)
        {
            Transport = transport;
        }

        public ModbusTransport Transport { get; }

        /// <summary>
        /// This stub offers only holding-register reads and writes and custom messages, while
        /// NModbus's masters also read and write coils and read discrete and input registers.
        /// </summary>
        public ushort[] ReadHoldingRegisters(byte slaveAddress, ushort startAddress, ushort numberOfPoints)
        {
            if (numberOfPoints < 1 || numberOfPoints > 125)
                throw new ArgumentException("A read takes 1 to 125 registers.", nameof(numberOfPoints));
            byte[] response = Send(slaveAddress, new byte[] { 3, (byte)(startAddress >> 8), (byte)startAddress,
                (byte)(numberOfPoints >> 8), (byte)numberOfPoints });
            ushort[] registers = new ushort[numberOfPoints];
            for (int i = 0; i < numberOfPoints; i++)
                registers[i] = (ushort)((response[2 + 2 * i] << 8) | response[3 + 2 * i]);
            return registers;
        }

        public void WriteMultipleRegisters(byte slaveAddress, ushort startAddress, ushort[] data)
        {
            if (data == null || data.Length < 1 || data.Length > 123)
                throw new ArgumentException("A write takes 1 to 123 registers.", nameof(data));
            byte[] pdu = new byte[6 + 2 * data.Length];
            pdu[0] = 16;
            pdu[1] = (byte)(startAddress >> 8);
            pdu[2] = (byte)startAddress;
            pdu[3] = (byte)(data.Length >> 8);
            pdu[4] = (byte)data.Length;
            pdu[5] = (byte)(2 * data.Length);
            for (int i = 0; i < data.Length; i++)
            {
                pdu[6 + 2 * i] = (byte)(data[i] >> 8);
                pdu[7 + 2 * i] = (byte)data[i];
            }
            Send(slaveAddress, pdu);
        }

        public TResponse ExecuteCustomMessage<TResponse>(IModbusMessage request) where TResponse : IModbusMessage, new()
        {
            byte[] pdu = Send(request.SlaveAddress, request.ProtocolDataUnit);
            byte[] frame = new byte[pdu.Length + 1];
            frame[0] = request.SlaveAddress;
            pdu.CopyTo(frame, 1);
            TResponse response = new TResponse();
            response.Initialize(frame);
            return response;
        }

        private byte[] Send(byte slave, byte[] pdu)
        {
            lock (_sync)
                return Transport.SendReceive(slave, pdu);
        }
    }

    /// <summary>
    /// Modbus TCP master.
    /// </summary>
    public class ModbusIpMaster : ModbusMaster
    {
        private ModbusIpMaster(ModbusTransport transport) : base(transport) { }

        public static ModbusIpMaster CreateIp(TcpClient client)
        {
            return new ModbusIpMaster(new ModbusIpTransport(client.GetStream));
        }
    }

    /// <summary>
    /// RTU master over a serial port or over a TCP stream.
    /// </summary>
    public class ModbusSerialMaster : ModbusMaster
    {
        private ModbusSerialMaster(ModbusTransport transport) : base(transport) { }

        /// <summary>
        /// Works on the port object itself, so the port may be closed, reconfigured and reopened.
        /// </summary>
        public static ModbusSerialMaster CreateRtu(SerialPort port)
        {
            return new ModbusSerialMaster(new ModbusRtuTransport(() => port.BaseStream));
        }

        public static ModbusSerialMaster CreateRtu(TcpClient client)
        {
            return new ModbusSerialMaster(new ModbusRtuTransport(client.GetStream));
        }
    }
}
