/*
 * Starts the sensor stand-in from the command line:
 *   VA500Sensor [port] [--rtu]
 * The port defaults to the setting VA500SENSOR_PORT, else 5020.
 */
using System;
using System.Linq;
using System.Threading;

namespace VA500Sensor
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            bool rtu = args.Contains("--rtu");
            string portText = args.FirstOrDefault(a => !a.StartsWith("--"))
                ?? Environment.GetEnvironmentVariable("VA500SENSOR_PORT") ?? "5020";
            using (Sensor sensor = new Sensor(int.Parse(portText), rtu))
            {
                Console.WriteLine($"VA500 stand-in on 127.0.0.1:{sensor.Port} ({(rtu ? "RTU" : "Modbus TCP")}), slave {sensor.SlaveAddress}");
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
