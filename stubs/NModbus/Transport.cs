/*
 * Stand-in for NModbus (see Message.cs): the transports.
 */
using System;
using System.IO;
using System.Net.Sockets;

namespace Modbus.IO
{
    /// <summary>
    /// Sends a request PDU to a slave and returns the response PDU.
    /// </summary>
    public abstract class ModbusTransport
    {
        private readonly Func<Stream> _stream;

        internal ModbusTransport(Func<Stream> stream)
        {
            _stream = stream;
        }

        /// <summary>
        /// Milliseconds to wait for a response.
        /// </summary>
        public int ReadTimeout { get; set; } = 1000;

        /// <summary>
        /// This stub sends each request once, and any failure goes straight to the caller.
        /// NModbus's transport retries a failed request, by default three times as set by its
        /// Retries property, before it throws.
        /// </summary>
        internal byte[] SendReceive(byte slave, byte[] pdu)
        {
            Stream stream = _stream();
            stream.ReadTimeout = ReadTimeout;
            byte[] response = Exchange(stream, slave, pdu);
            if ((response[0] & 0x80) != 0)
                throw new SlaveException((byte)(response[0] & 0x7F), response[1]);
            if (response[0] != pdu[0])
                throw new IOException($"Response function code {response[0]} does not match request {pdu[0]}.");
            return response;
        }

        internal abstract byte[] Exchange(Stream stream, byte slave, byte[] pdu);

        internal static byte[] ReadExactly(Stream stream, int count)
        {
            byte[] buffer = new byte[count];
            int read = 0;
            try
            {
                while (read < count)
                {
                    int n = stream.Read(buffer, read, count - read);
                    if (n == 0)
                        throw new IOException("Connection closed by the slave.");
                    read += n;
                }
            }
            catch (IOException ex) when (ex.InnerException is SocketException se && se.SocketErrorCode == SocketError.TimedOut)
            {
                throw new TimeoutException("No response from the slave.", ex);
            }
            return buffer;
        }
    }

    /// <summary>
    /// Modbus TCP: MBAP header (transaction id, protocol 0, length, unit id) and PDU.
    /// </summary>
    public class ModbusIpTransport : ModbusTransport
    {
        private ushort _transactionId;

        internal ModbusIpTransport(Func<Stream> stream) : base(stream) { }

        internal override byte[] Exchange(Stream stream, byte slave, byte[] pdu)
        {
            ushort id = ++_transactionId;
            byte[] frame = new byte[7 + pdu.Length];
            frame[0] = (byte)(id >> 8);
            frame[1] = (byte)id;
            frame[4] = (byte)((pdu.Length + 1) >> 8);
            frame[5] = (byte)(pdu.Length + 1);
            frame[6] = slave;
            Array.Copy(pdu, 0, frame, 7, pdu.Length);
            stream.Write(frame, 0, frame.Length);

            while (true)
            {
                byte[] header = ReadExactly(stream, 7);
                byte[] body = ReadExactly(stream, ((header[4] << 8) | header[5]) - 1);
                if (((header[0] << 8) | header[1]) == id)
                    return body;
            }
        }
    }

    /// <summary>
    /// RTU: slave address, PDU and CRC-16 (low byte first).
    /// </summary>
    public class ModbusRtuTransport : ModbusTransport
    {
        internal ModbusRtuTransport(Func<Stream> stream) : base(stream) { }

        internal override byte[] Exchange(Stream stream, byte slave, byte[] pdu)
        {
            byte[] frame = new byte[pdu.Length + 3];
            frame[0] = slave;
            Array.Copy(pdu, 0, frame, 1, pdu.Length);
            AppendCrc(frame);
            stream.Write(frame, 0, frame.Length);

            byte[] head = ReadExactly(stream, 3);
            int rest;
            if ((head[1] & 0x80) != 0)
                rest = 2;
            else if (head[1] == 3)
                rest = head[2] + 2;
            else
                rest = 3 + 2; // writes and custom messages are answered with start address and count
            byte[] tail = ReadExactly(stream, rest);

            byte[] response = new byte[head.Length + tail.Length];
            head.CopyTo(response, 0);
            tail.CopyTo(response, head.Length);
            ushort crc = Crc(response, response.Length - 2);
            if (response[response.Length - 2] != (byte)crc || response[response.Length - 1] != (byte)(crc >> 8))
                throw new IOException("RTU response has a wrong CRC.");

            byte[] responsePdu = new byte[response.Length - 3];
            Array.Copy(response, 1, responsePdu, 0, responsePdu.Length);
            return responsePdu;
        }

        /// <summary>
        /// Writes the CRC of all bytes but the last two into the last two.
        /// </summary>
        public static void AppendCrc(byte[] frame)
        {
            ushort crc = Crc(frame, frame.Length - 2);
            frame[frame.Length - 2] = (byte)crc;
            frame[frame.Length - 1] = (byte)(crc >> 8);
        }

        /// <summary>
        /// CRC-16/MODBUS (polynomial 0xA001 reflected, start 0xFFFF).
        /// </summary>
        public static ushort Crc(byte[] data, int length)
        {
            ushort crc = 0xFFFF;
            for (int i = 0; i < length; i++)
            {
                crc ^= data[i];
                for (int bit = 0; bit < 8; bit++)
                    crc = (ushort)((crc & 1) != 0 ? (crc >> 1) ^ 0xA001 : crc >> 1);
            }
            return crc;
        }
    }
}
