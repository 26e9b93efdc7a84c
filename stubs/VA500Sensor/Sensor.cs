/*
 * Stand-in for a VA500 flow sensor, which is a device and is not rebuilt here: a Modbus slave on a
 * loopback TCP port that speaks Modbus TCP or RTU framing, keeps all holding registers in memory
 * and answers reads (function 3), writes (function 16) and the custom function 100 from them. It
 * starts with the registers a sensor reports preset, logs every write it receives and counts reads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Modbus.IO;

namespace VA500Sensor
{
    /// <summary>
    /// One write the sensor received: function code, start register and registers.
    /// </summary>
    public record Write(byte FunctionCode, ushort Address, ushort[] Values);

    public class Sensor : IDisposable
    {
        public const uint CodeSignature = 11111111;
        public const uint Serial = 12345678;

        private readonly TcpListener _listener;
        private readonly bool _rtu;
        private readonly ushort[] _registers = new ushort[65536];
        private readonly List<Write> _writes = new List<Write>();
        private int _reads;

        /// <summary>
        /// Listens on 127.0.0.1; port 0 takes a free port (see Port).
        /// </summary>
        public Sensor(int port = 0, bool rtu = false, byte slaveAddress = 1)
        {
            _rtu = rtu;
            SlaveAddress = slaveAddress;
            SetU32(65000, CodeSignature);
            SetU32(16, CodeSignature);
            SetU32(0, Serial);
            SetText(22, "VA500-T");
            SetText(32, "VA");
            SetFloat(1000, 12.5f);   // flow
            SetFloat(1006, 3.25f);   // velocity
            SetFloat(1008, 21.5f);   // temperature
            SetFloat(1012, 24.0f);   // supply voltage
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            new Thread(AcceptLoop) { IsBackground = true }.Start();
        }

        public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;
        public byte SlaveAddress { get; }

        /// <summary>
        /// Every write received so far, oldest first.
        /// </summary>
        public List<Write> Writes
        {
            get { lock (_writes) return new List<Write>(_writes); }
        }

        /// <summary>
        /// The number of reads answered so far.
        /// </summary>
        public int Reads => Volatile.Read(ref _reads);

        public ushort this[int address]
        {
            get { lock (_registers) return _registers[address]; }
            set { lock (_registers) _registers[address] = value; }
        }

        public void SetU32(int address, uint value)
        {
            this[address] = (ushort)(value >> 16);
            this[address + 1] = (ushort)value;
        }

        public uint GetU32(int address) => ((uint)this[address] << 16) | this[address + 1];

        public void SetFloat(int address, float value) => SetU32(address, BitConverter.SingleToUInt32Bits(value));

        public float GetFloat(int address) => BitConverter.UInt32BitsToSingle(GetU32(address));

        /// <summary>
        /// ASCII, two characters a register, high byte first, NUL-padded.
        /// </summary>
        public void SetText(int address, string text)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(text + "\0");
            for (int i = 0; i < bytes.Length; i += 2)
                this[address + i / 2] = (ushort)((bytes[i] << 8) | (i + 1 < bytes.Length ? bytes[i + 1] : 0));
        }

        public void Dispose() => _listener.Stop();

        private void AcceptLoop()
        {
            try
            {
                while (true)
                {
                    TcpClient client = _listener.AcceptTcpClient();
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }
            catch (SocketException) { }
            catch (InvalidOperationException) { }   // stopped
        }

        private void Serve(TcpClient client)
        {
            using (client)
            {
                Stream stream = client.GetStream();
                try
                {
                    while (true)
                    {
                        if (_rtu) ServeRtu(stream); else ServeTcp(stream);
                    }
                }
                catch (IOException) { }
                catch (ObjectDisposedException) { }
            }
        }

        private void ServeTcp(Stream stream)
        {
            byte[] header = Read(stream, 7);
            byte[] pdu = Read(stream, ((header[4] << 8) | header[5]) - 1);
            if (header[6] != SlaveAddress)
                return;
            byte[] reply = Handle(pdu);
            byte[] frame = new byte[7 + reply.Length];
            Array.Copy(header, frame, 4);
            frame[4] = (byte)((reply.Length + 1) >> 8);
            frame[5] = (byte)(reply.Length + 1);
            frame[6] = header[6];
            reply.CopyTo(frame, 7);
            stream.Write(frame, 0, frame.Length);
        }

        private void ServeRtu(Stream stream)
        {
            // slave, function, start and count; writes add a byte count and the data; then the CRC
            byte[] head = Read(stream, 6);
            byte[] frame;
            if (head[1] == 3)
            {
                frame = Concat(head, Read(stream, 2));
            }
            else
            {
                byte[] byteCount = Read(stream, 1);
                frame = Concat(Concat(head, byteCount), Read(stream, byteCount[0] + 2));
            }
            ushort crc = ModbusRtuTransport.Crc(frame, frame.Length - 2);
            // A frame for slave address 0 is dropped like any other foreign address, whereas the
            // Modbus serial line specification has every slave carry out a write broadcast to
            // address 0 without answering it.
            if (frame[frame.Length - 2] != (byte)crc || frame[frame.Length - 1] != (byte)(crc >> 8) || frame[0] != SlaveAddress)
                return;
            byte[] pdu = new byte[frame.Length - 3];
            Array.Copy(frame, 1, pdu, 0, pdu.Length);
            byte[] reply = Handle(pdu);
            byte[] answer = new byte[reply.Length + 3];
            answer[0] = SlaveAddress;
            reply.CopyTo(answer, 1);
            ModbusRtuTransport.AppendCrc(answer);
            stream.Write(answer, 0, answer.Length);
        }

        /// <summary>
        /// Answers one request PDU from the registers.
        /// </summary>
        private byte[] Handle(byte[] pdu)
        {
            byte function = pdu[0];
            int start = (pdu[1] << 8) | pdu[2];
            int count = (pdu[3] << 8) | pdu[4];

            if (function != 3 && function != 16 && function != 100)
                return new byte[] { (byte)(function | 0x80), 1 };
            if (count < 1 || count > (function == 3 ? 125 : 123))
                return new byte[] { (byte)(function | 0x80), 3 };
            if (start + count > 65536)
                return new byte[] { (byte)(function | 0x80), 2 };

            if (function == 3)
            {
                Interlocked.Increment(ref _reads);
                byte[] reply = new byte[2 + 2 * count];
                reply[0] = 3;
                reply[1] = (byte)(2 * count);
                for (int i = 0; i < count; i++)
                {
                    reply[2 + 2 * i] = (byte)(this[start + i] >> 8);
                    reply[3 + 2 * i] = (byte)this[start + i];
                }
                return reply;
            }

            ushort[] values = new ushort[count];
            for (int i = 0; i < count; i++)
            {
                // The byte count at pdu[5] is never compared with twice the register count, and
                // the data is taken from pdu[6] on for count registers regardless; a slave that
                // follows the Modbus specification answers such a mismatch with exception code 3.
                values[i] = (ushort)((pdu[6 + 2 * i] << 8) | pdu[7 + 2 * i]);
                this[start + i] = values[i];
            }
            lock (_writes)
                _writes.Add(new Write(function, (ushort)start, values));
            return new byte[] { function, pdu[1], pdu[2], pdu[3], pdu[4] };
        }

        private static byte[] Read(Stream stream, int count)
        {
            byte[] buffer = new byte[count];
            int read = 0;
            while (read < count)
            {
                int n = stream.Read(buffer, read, count - read);
                if (n == 0)
                    throw new IOException("closed");
                read += n;
            }
            return buffer;
        }

        private static byte[] Concat(byte[] a, byte[] b)
        {
            byte[] c = new byte[a.Length + b.Length];
            a.CopyTo(c, 0);
            b.CopyTo(c, a.Length);
            return c;
        }
    }
}
