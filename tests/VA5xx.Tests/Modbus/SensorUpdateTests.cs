/*
 * Runs SensorUpdate against the Sensor class and judges firmware and font transfers by the writes
 * the Sensor logged. Each test builds an image file, runs one update and checks the true or false
 * result and any exception gathered through the update's events. The serial update reaches an RTU
 * Sensor through a socat pseudo-terminal, while the Ethernet and font updates use the Modbus TCP
 * connection the base class opens. An image whose code signature differs from the Sensor's must be
 * refused before any flash register is written.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Text;
using VA500_ModBusLib;
using VA500Sensor;
using Xunit;

namespace VA5xx.Tests.Modbus
{
    public class SensorUpdateTests : SensorTestBase
    {
        private readonly List<bool> _results = new List<bool>();
        private readonly List<Exception> _errors = new List<Exception>();

        /// <summary>
        /// The three progress events get empty handlers; only results and exceptions are kept, in
        /// order, for the assertions.
        /// </summary>
        private SensorUpdate NewUpdate()
        {
            var update = new SensorUpdate(Sens);
            update.ReportUpdateProgress += p => { };
            update.ReportUpdateSectorPos += p => { };
            update.ReportUpdateDataBytePos += p => { };
            update.ReportUpdateException += e => _errors.Add(e);
            update.ReportUpdateResult += r => _results.Add(r);
            return update;
        }

        /// <summary>
        /// A firmware image of the given length with the code signature at byte 320.
        /// </summary>
        private static string WriteImage(int length, uint signature)
        {
            // Filler bytes are i * 7 cut to a byte, e.g. i = 37 gives 259 - 256 = 3; the signature
            // then overwrites bytes 320 to 323 in BitConverter's machine byte order.
            var image = new byte[length];
            for (int i = 0; i < length; i++) image[i] = (byte)(i * 7);
            BitConverter.GetBytes(signature).CopyTo(image, 320);
            string path = Path.GetTempFileName();
            File.WriteAllBytes(path, image);
            return path;
        }

        /// <summary>
        /// Bytes carried by the writes at an address after the given number of address registers.
        /// </summary>
        private byte[] Received(ushort address, int skip, Sensor device = null) => (device ?? Device).Writes.Where(w => w.Address == address)
            .SelectMany(w => w.Values.Skip(skip)).SelectMany(r => new[] { (byte)(r >> 8), (byte)r }).ToArray();

        /// <summary>
        /// Runs the serial update of an image against an RTU stand-in reached through a socat
        /// pseudo-terminal, on a port opened at 9600 8N1 as a user's program opens it.
        /// </summary>
        private void UpdateOverSerial(Sensor device, string image)
        {
            string dir = Directory.CreateTempSubdirectory().FullName;
            string tty = Path.Combine(dir, "tty");
            // socat makes a raw pseudo-terminal without echo at dir/tty and relays its bytes to
            // the Sensor's TCP port, so RTU frames from the serial port reach ServeRtu unchanged.
            using var socat = Process.Start("socat", $"pty,link={tty},raw,echo=0 tcp:127.0.0.1:{device.Port}");
            try
            {
                // The link exists only once socat runs; this waits at most 100 × 50 ms = 5 s, then
                // opens the port either way.
                for (int i = 0; i < 100 && !File.Exists(tty); i++) System.Threading.Thread.Sleep(50);
                var port = new SerialPort(tty, 9600, Parity.None, 8, StopBits.One);
                port.Open();
                Sens.ConnectSerial(port, device.SlaveAddress);
                NewUpdate().UpdateSensor(image, port);
                port.Close();
            }
            finally
            {
                // This runs even when the update throws and also deletes the image, so a caller
                // that needs the image bytes must read them first.
                socat.Kill();
                Directory.Delete(dir, true);
                File.Delete(image);
            }
        }

        [Fact]
        public void UpdateSensor_WritesTheImagePageByPageOverTheSerialPort()
        {
            using var device = new Sensor(rtu: true);
            string path = WriteImage(5000, Sensor.CodeSignature);
            byte[] image = File.ReadAllBytes(path);
            UpdateOverSerial(device, path);

            Assert.Equal(new[] { true }, _results);
            var writes = device.Writes;
            Assert.Equal(Secure(Sensor.Serial), writes.First().Values);
            Assert.Equal(64444, writes.First().Address);
            Assert.Equal(64452, writes[1].Address);
            // 5000 bytes fill three 2048-byte pages (6144 bytes, the last 1144 zero); the one
            // write at 61000 carries 4 * 2048 = 8192 and the count 3, and 61010 and 61030 get one
            // write per page, first registers 4, 5, 6.
            Assert.Equal(new ushort[] { 4 * 2048, 3 }, writes.Single(w => w.Address == 61000).Values);
            Assert.Equal(new ushort[] { 4, 5, 6 }, writes.Where(w => w.Address == 61010).Select(w => w.Values[0]));
            Assert.Equal(new ushort[] { 4, 5, 6 }, writes.Where(w => w.Address == 61030).Select(w => w.Values[0]));
            byte[] sent = Received(61020, 0, device);
            Assert.Equal(3 * 2048, sent.Length);
            Assert.Equal(image, sent.Take(5000));
            Assert.All(sent.Skip(5000), b => Assert.Equal(0, b));
            // The update ends with a write to 64452, the slot of its second write.
            Assert.Equal(64452, writes.Last().Address);
        }

        [Fact]
        public void UpdateSensor_RefusesAnImageForAnotherDevice()
        {
            using var device = new Sensor(rtu: true);
            UpdateOverSerial(device, WriteImage(5000, 44444444));

            Assert.Equal(new[] { false }, _results);
            Assert.IsType<InvalidFlashFileException>(Assert.Single(_errors));
            // The refusal comes before the page transfer, so none of its registers is touched.
            Assert.DoesNotContain(device.Writes, w => w.Address >= 61000 && w.Address <= 61030);
        }

        [Fact]
        public void UpdateSensorETH_WritesTheImageToExternalFlashAndResetsToBoot()
        {
            string path = WriteImage(600, Sensor.CodeSignature);
            NewUpdate().UpdateSensorETH(path);

            Assert.Equal(new[] { true }, _results);
            // {0, 0, 0, 1} is erase address 0 and count 1, each 32 bits with the high word first,
            // the layout EraseExtFlash uses.
            Assert.Equal(new ushort[] { 0, 0, 0, 1 }, Written(3498));
            var writes = Device.Writes.Where(w => w.Address == 3500).ToList();
            // The first two registers of each write at 3500 are the 32-bit target address, here 0,
            // 240 and 480: 600 bytes go in three 240-byte chunks, the last 120 bytes zero.
            Assert.Equal(new ushort[] { 0, 0, 0, 240, 0, 480 }, writes.SelectMany(w => w.Values.Take(2)).ToArray());
            byte[] sent = Received(3500, 2);
            Assert.Equal(File.ReadAllBytes(path), sent.Take(600));
            Assert.All(sent.Skip(600), b => Assert.Equal(0, b));
            Assert.Equal(Secure(Sensor.Serial), Written(64444));
            Assert.Equal(Secure(0), Written(64452));
            File.Delete(path);
        }

        [Fact]
        public void UpdateSensorETH_RefusesAnImageForAnotherDevice()
        {
            string path = WriteImage(600, 44444444);
            NewUpdate().UpdateSensorETH(path);

            Assert.Equal(new[] { false }, _results);
            Assert.IsType<InvalidFlashFileException>(Assert.Single(_errors));
            Assert.DoesNotContain(Device.Writes, w => w.Address == 3498 || w.Address == 3500);
            File.Delete(path);
        }

        [Fact]
        public void UpdateFont_WritesTheFontToFlashAndResets()
        {
            string path = WriteImage(2100, 0);
            NewUpdate().UpdateFont(path, null);

            Assert.Equal(new[] { true }, _results);
            // Flash address 0x08060000 and count 2 as two high-word-first 32-bit values, as
            // EraseFlash writes them.
            Assert.Equal(new ushort[] { 0x0806, 0, 0, 2 }, Device.Writes.First(w => w.Address == 61066).Values);
            var writes = Device.Writes.Where(w => w.Address == 61068).ToList();
            // 2100 bytes in 240-byte chunks take nine writes (8 × 240 = 1920, then the last 180
            // bytes and padding); the second starts at 0x080600F0.
            Assert.Equal(9, writes.Count);
            Assert.Equal(new ushort[] { 0x0806, 240 }, writes[1].Values.Take(2));
            Assert.Equal(File.ReadAllBytes(path), Received(61068, 2).Take(2100));
            Assert.Equal(new ushort[] { 0 }, Written(2008));
            Assert.Equal(Secure(0), Written(64448));
            File.Delete(path);

            // the keep-alive polling stopped with the font transfer and stays stopped
            int reads = Device.Reads;
            System.Threading.Thread.Sleep(1500);
            Assert.Equal(reads, Device.Reads);
        }

        [Fact]
        public void BootAndFontHeaders()
        {
            var image = new byte[600];
            BitConverter.GetBytes(600u).CopyTo(image, 312);
            BitConverter.GetBytes(0xABCDu).CopyTo(image, 316);
            BitConverter.GetBytes(Sensor.CodeSignature).CopyTo(image, 320);
            BitConverter.GetBytes(105u).CopyTo(image, 324);
            Encoding.ASCII.GetBytes("VA500").CopyTo(image, 332);
            Encoding.ASCII.GetBytes("May 17 2024").CopyTo(image, 348);
            Encoding.ASCII.GetBytes("08:30:00").CopyTo(image, 364);
            Encoding.ASCII.GetBytes("(c) VA").CopyTo(image, 380);
            string path = Path.GetTempFileName();
            File.WriteAllBytes(path, image);

            var update = NewUpdate();
            BootHeader boot = update.getBootHdr(path);
            Assert.Equal(600u, boot.Length);
            Assert.Equal(Sensor.CodeSignature, boot.CodeSig);
            Assert.Equal(105u, boot.CodeVers);
            Assert.Equal("VA500", boot.ProjectName);
            Assert.Equal("08:30:00", boot.CompileTime);
            Assert.Equal("(c) VA", boot.CopyRight);

            FontHeader font = update.getFontHdr(path);
            // This file holds 600 at offset 312, yet the font header reports length 0, so the font
            // header does not read its length from there.
            Assert.Equal(0u, font.Length);
            Assert.Equal(Sensor.CodeSignature, BitConverter.ToUInt32(image, 320));

            File.WriteAllBytes(path, new byte[100]);
            // A 100-byte file ends before the header offsets at 312 and beyond, and getBootHdr
            // rejects it.
            Assert.Throws<InvalidFlashFileException>(() => update.getBootHdr(path));
            File.Delete(path);
        }
    }
}
