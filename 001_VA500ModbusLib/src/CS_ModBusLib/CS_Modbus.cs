/*
 * Base of the device classes: the connection to one slave (Modbus TCP, RTU over TCP or RTU over
 * a serial port) and the register helpers they are built from.
 */
using System;
using System.IO.Ports;
using System.Net.Sockets;
using System.Text;
using Modbus;
using Modbus.Device;

namespace CS_ModBusLib
{
    public class CS_Modbus : ModbusDataConvert
    {
        /// <summary>
        /// Register holding the device serial as a 32-bit number.
        /// </summary>
        private const ushort MOD_ADR_SERIAL = 0;
        /// <summary>
        /// Secure command slot that restarts the device (between factory mode 64444 and reset to boot 64452).
        /// </summary>
        private const ushort MOD_ADR_RESET_DEV = 64448;

        private static readonly DateTime UNIX_EPOCH = new DateTime(1970, 1, 1);

        protected ModbusMaster _mMaster;
        private TcpClient _tcpClient;
        private SerialPort _serialPort;

        /// <summary>
        /// The slave that every helper addresses.
        /// </summary>
        public byte SlaveAddress { get; set; } = 1;

        public ModbusMaster MBMaster
        {
            get { return _mMaster; }
        }

        #region Connection

        /// <summary>
        /// Modbus TCP.
        /// </summary>
        public void ConnectTcp(string host, int port, byte slaveAddress)
        {
            Disconnect();
            _tcpClient = new TcpClient(host, port);
            _mMaster = ModbusIpMaster.CreateIp(_tcpClient);
            SlaveAddress = slaveAddress;
        }

        /// <summary>
        /// RTU frames over a TCP connection (serial gateway).
        /// </summary>
        public void ConnectRtuOverTcp(string host, int port, byte slaveAddress)
        {
            Disconnect();
            _tcpClient = new TcpClient(host, port);
            _mMaster = ModbusSerialMaster.CreateRtu(_tcpClient);
            SlaveAddress = slaveAddress;
        }

        /// <summary>
        /// RTU over the caller's serial port, opened here if it is closed.
        /// </summary>
        public void ConnectSerial(SerialPort port, byte slaveAddress)
        {
            Disconnect();
            if (!port.IsOpen)
                port.Open();
            _serialPort = port;
            _mMaster = ModbusSerialMaster.CreateRtu(port);
            SlaveAddress = slaveAddress;
        }

        public void Disconnect()
        {
            _tcpClient?.Close();
            _tcpClient = null;
            _serialPort = null;
            _mMaster = null;
        }

        /// <summary>
        /// 0 while the link is up, 1 when there is none.
        /// </summary>
        public int GetStatusConn()
        {
            if (_tcpClient != null)
                return _tcpClient.Connected ? 0 : 1;
            if (_serialPort != null)
                return _serialPort.IsOpen ? 0 : 1;
            return 1;
        }

        /// <summary>
        /// Restarts the device.
        /// </summary>
        public void resetDevice()
        {
            writeSecureRegister(MOD_ADR_RESET_DEV, 0);
        }

        public string getSerial()
        {
            return getU32(MOD_ADR_SERIAL).ToString();
        }

        #endregion

        #region Registers

        public ushort[] ReadHoldingRegisters(ushort startAddress, ushort numberOfPoints)
        {
            return _mMaster.ReadHoldingRegisters(SlaveAddress, startAddress, numberOfPoints);
        }

        public void WriteMultipleRegisters(ushort startAddress, ushort[] data)
        {
            _mMaster.WriteMultipleRegisters(SlaveAddress, startAddress, data);
        }

        public ushort getU16(ushort address)
        {
            return ReadHoldingRegisters(address, 1)[0];
        }

        public uint getU32(ushort address)
        {
            int index = 0;
            return RdU32(ReadHoldingRegisters(address, 2), ref index);
        }

        public float getFloat(ushort address)
        {
            int index = 0;
            return RdFloat(ReadHoldingRegisters(address, 2), ref index);
        }

        public void setU32(ushort address, uint value)
        {
            ushort[] data = new ushort[2];
            int index = 0;
            WrU32(ref data, ref index, value);
            WriteMultipleRegisters(address, data);
        }

        public void setFloat(ushort address, float value)
        {
            ushort[] data = new ushort[2];
            int index = 0;
            WrFloat(ref data, ref index, value);
            WriteMultipleRegisters(address, data);
        }

        /// <summary>
        /// Protected settings and commands live in slots of four registers. The whole 64-bit value
        /// is written in one request: its low 32 bits in the first two registers, which read back
        /// as the plain 32-bit value, its high 32 bits in the other two. A device that refuses the
        /// write (for example while locked) answers with an exception, raised here as
        /// InvalidOperationException.
        /// </summary>
        public void writeSecureRegister(ushort address, ulong value)
        {
            ushort[] data = new ushort[4];
            int index = 0;
            WrU32(ref data, ref index, (uint)value);
            WrU32(ref data, ref index, (uint)(value >> 32));
            WriteSecure(address, data);
        }

        /// <summary>
        /// A float in a protected slot: the float in the first two registers, zero in the others.
        /// </summary>
        public void setSecureFloat(ushort address, float value)
        {
            ushort[] data = new ushort[4];
            int index = 0;
            WrFloat(ref data, ref index, value);
            WriteSecure(address, data);
        }

        private void WriteSecure(ushort address, ushort[] data)
        {
            try
            {
                WriteMultipleRegisters(address, data);
            }
            catch (SlaveException ex)
            {
                throw new InvalidOperationException("The device refused the protected write to " + address + ".", ex);
            }
        }

        #endregion

        #region Conversion

        /// <summary>
        /// Seconds since 1970-01-01, the date taken as it is.
        /// </summary>
        public ulong ToUnixtime(DateTime date)
        {
            return (ulong)(date - UNIX_EPOCH).TotalSeconds;
        }

        public DateTime ToCSharpTime(ulong unixTime)
        {
            return UNIX_EPOCH.AddSeconds(unixTime);
        }

        /// <summary>
        /// ASCII text, two characters a register with the first in the high byte, up to the first NUL.
        /// </summary>
        public string MBDataToString(ushort[] data)
        {
            StringBuilder text = new StringBuilder();
            foreach (ushort register in data)
            {
                foreach (char c in new[] { (char)(register >> 8), (char)(register & 0xFF) })
                {
                    if (c == '\0')
                        return text.ToString();
                    text.Append(c);
                }
            }
            return text.ToString();
        }

        /// <summary>
        /// The text and a closing NUL, two characters a register; as many registers as that takes.
        /// </summary>
        public ushort[] StringToMBData(string text)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(text + "\0");
            ushort[] data = new ushort[(bytes.Length + 1) / 2];
            for (int i = 0; i < bytes.Length; i++)
                data[i / 2] |= (ushort)(i % 2 == 0 ? bytes[i] << 8 : bytes[i]);
            return data;
        }

        public string RegisterToString(ushort[] data)
        {
            return MBDataToString(data);
        }

        public ushort[] StringToRegister(string text)
        {
            return StringToMBData(text);
        }

        /// <summary>
        /// Major and minor version from two registers, e.g. 1 and 12 give "1.12".
        /// </summary>
        public string ToVersionString(ushort[] data)
        {
            return data[0] + "." + data[1];
        }

        #endregion
    }
}
