/*
 * Example: connects to a sensor, prints what it reports, writes its location and reads it back.
 *   Example <host> <port> [slave]     Modbus TCP
 *   Example <serial port> [slave]     Modbus RTU, 19200 baud 8N1
 */
using System;
using System.IO.Ports;
using VA500_ModbusLib;

namespace Example
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.WriteLine("usage: Example <host> <port> [slave] | <serial port> [slave]");
                return 2;
            }

            VA500_Modbus sensor = new VA500_Modbus();
            // a serial port is named COMn or by its path; a host comes with a port
            if (args.Length >= 2 && !args[0].StartsWith("COM") && !args[0].Contains("/"))
                sensor.ConnectTcp(args[0], int.Parse(args[1]), args.Length > 2 ? byte.Parse(args[2]) : (byte)1);
            else
                sensor.ConnectSerial(new SerialPort(args[0], 19200, Parity.None, 8, StopBits.One),
                    args.Length > 1 ? byte.Parse(args[1]) : (byte)1);

            Console.WriteLine("Type:        " + sensor.getTypeName(sensor.GetCodeSignature()));
            Console.WriteLine("Serial:      " + sensor.getSerial());
            Console.WriteLine("Flow:        " + sensor.getFlow());
            Console.WriteLine("Velocity:    " + sensor.getVelocity());
            Console.WriteLine("Temperature: " + sensor.getTemp());

            sensor.setLocation("Hall 1");
            Console.WriteLine("Location:    " + sensor.getLocation());

            sensor.Disconnect();
            return 0;
        }
    }
}
