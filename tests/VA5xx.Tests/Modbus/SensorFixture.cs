using System;
using System.Linq;
using VA500_ModbusLib;
using VA500Sensor;

namespace VA5xx.Tests.Modbus
{
    /// <summary>
    /// A sensor stand-in on a free loopback port and the library connected to it.
    /// </summary>
    public abstract class SensorTestBase : IDisposable
    {
        protected readonly Sensor Device = new Sensor();
        protected readonly VA500_Modbus Sens = new VA500_Modbus();

        protected SensorTestBase()
        {
            Sens.ConnectTcp("127.0.0.1", Device.Port, Device.SlaveAddress);
        }

        /// <summary>
        /// The registers of the last write the device received at this address.
        /// </summary>
        protected ushort[] Written(ushort address) => Device.Writes.Last(w => w.Address == address).Values;

        /// <summary>
        /// A secure slot as written: low 32 bits, then high 32 bits, each high word first.
        /// </summary>
        protected static ushort[] Secure(ulong value) => new[]
        {
            (ushort)(value >> 16), (ushort)value, (ushort)(value >> 48), (ushort)(value >> 32)
        };

        public void Dispose()
        {
            Sens.Disconnect();
            Device.Dispose();
        }
    }
}
