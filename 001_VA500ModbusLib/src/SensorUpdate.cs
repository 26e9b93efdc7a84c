/*
 * Sends flash image files to a VA500 device as Modbus register writes and reads header fields from
 * those files. The constructor starts a background poll, and each of the three update methods
 * halts it first. Each update method then reads the file, checks the signature or erases the
 * target, and writes the data in fixed-size register blocks. While it runs it raises events for
 * sector, byte position, progress and exceptions, and it raises one pass/fail result at the end.
 * UpdateSensor sends 2048-byte pages over a serial port it reconfigures itself, UpdateSensorETH
 * writes 240-byte chunks with WriteExtFlash, and UpdateFont writes 240-byte chunks after a 32-bit
 * address. The packing helpers put two file bytes in each register, with the first byte as the
 * high byte on a little-endian host.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.IO.Ports;
using CS_ModBusLib;
using VA500_ModbusLib;

namespace VA500_ModBusLib
{
    public class SensorUpdate
    {
        public delegate void ReportUdProgress(int prog);
        public delegate void ReportSectorPos(int pos);
        public delegate void ReportDataBytePos(int pos);
        public delegate void ReportException(Exception ex);
        public delegate void ReportUdResult(bool res);

        /// <summary>
        /// Every event is raised without a null check, so a handler must be attached to each one
        /// before an update method runs.
        /// </summary>
        public event ReportUdProgress ReportUpdateProgress;
        public event ReportSectorPos ReportUpdateSectorPos;
        public event ReportDataBytePos ReportUpdateDataBytePos;
        public event ReportException ReportUpdateException;
        public event ReportUdResult ReportUpdateResult;

        /// <summary>
        /// Lays a ushort over two bytes: byteVal1 is at offset 0 and byteVal0 at offset 1, so on a
        /// little-endian host byteVal0 is the high byte and byteVal1 the low byte.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        private struct USHORT_UNION
        {
            [FieldOffset(0)]public ushort ushortVal;
            [FieldOffset(0)]public byte byteVal1;
            [FieldOffset(1)]public byte byteVal0;        
        }

        /// <summary>
        /// Register address to which resetDeviceToBoot writes 0 through writeSecureRegister.
        /// </summary>
        const ushort MOD_ADR_RESET_DEV_TO_BOOT = 0xFBC4;
        const int PAGESIZE = 2048;
        /// <summary>
        /// Number of bytes each EraseExtFlash call with mode 1 covers in UpdateSensorETH; it also
        /// sets how many of those calls are made.
        /// </summary>
        const int BLOCKSIZE = 65536;
        const int SECTSIZE  = 4096;

        /// <summary>
        /// Largest payload per write in bytes: 246 bytes fill 123 registers, so a 2048-byte page
        /// splits into eight full frames (1968 bytes) plus one 80-byte frame of 40 registers.
        /// </summary>
        const byte  MB_MAX_FRAME_DAT = 246;
        /// <summary>
        /// Page numbers start at this offset, so the first full page is sent as sector 4 and its
        /// start address 4*2048 = 8192 goes into register 61000.
        /// </summary>
        const byte  PAGE_OFFSET = 4;                        //the first 8k (0x2000) can contain a verification file

        /// <summary>
        /// Running count of bytes packed by cpBytetoUInt16, zero padding included; UpdateSensor
        /// resets it and multiplies it by its progress factor.
        /// </summary>
        int NumTxBytes = 0;
        Task KeepAliveT;
        /// <summary>
        /// Starts as a token that is never cancelled. StopKeepAliveTask swaps in a cancelled token
        /// to end the poll, then swaps in a fresh one. KeepAliveTask reads this field again on
        /// every pass, which is why replacing the field stops it.
        /// </summary>
        CancellationToken KeepAliveToken = new CancellationTokenSource().Token;
        VA500_Modbus _VA500Sens;

        /// <summary>
        /// Starts the keep-alive poll at once, so getVelocity runs every second from construction
        /// until an update method stops it or a query throws.
        /// </summary>
        public SensorUpdate(VA500_Modbus sens)
        {
            _VA500Sens = sens;
            StartKeepAliveTask();
        }

        /// <summary>
        /// Serial path. Each page is announced with its sector number in 61010, streamed as frames
        /// to 61020 and closed with the same number in 61030. The first full page also carries the
        /// signature check and a write to 61000. Every failure is caught and reported, then
        /// ReportUpdateResult gives the outcome.
        /// </summary>
        public void UpdateSensor(string filePath, SerialPort serialPort)
        {
            bool bSuccess = true;
            int nLen = 0;
            UInt32 CodeSig;
            int NumPages = 0, RestBytes = 0;
            bool bVerify = true;

            byte[] bval;
            ushort[] val = new ushort[1];
            ushort[] v = new ushort[2];
            byte[] Page = new byte[PAGESIZE];        //set a page-buffer
            NumTxBytes = 0;
            try
            {
                // Stopped first so that no getVelocity request runs on the sensor while the port
                // is closed, reconfigured and used for the transfer.
                StopKeepAliveTask();//USB/RN/ETH

                using (FileStream fSource = File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    // Example: a 10000-byte file gives 0.01, so after 2460 packed bytes the
                    // reported progress is 24.
                    double dProgValMax = (1.0d / fSource.Length) * 100.0d;       //used to calculate the progress-value for the progressbar
                    NumPages = (int)(fSource.Length / PAGESIZE);                 //number of complete buffers (thats the min. register-count)
                    RestBytes = (int)(fSource.Length % PAGESIZE);                //remaining bytes

                    // Failures of either call are swallowed, so the port reconfiguration goes
                    // ahead even if the device did not answer.
                    try
                    {
                        _VA500Sens.setFactoryMode();
                        resetDeviceToBoot();
                    }
                    catch { }

                    // The port must be closed before its settings change. From here on it runs at
                    // 115200 baud, 8 data bits, even parity and one stop bit, and it is closed
                    // again after a successful transfer.
                    if (serialPort.IsOpen)
                        serialPort.Close();

                    serialPort.BaudRate = 115200;   //619OK
                    serialPort.StopBits = StopBits.One;
                    serialPort.Parity = Parity.Even;
                    serialPort.DataBits = 8;
                    _VA500Sens.WordOrder = eMbWordOrder.HiLoFirst;       //set HighestWordFirst for sending UInt32-values
                    serialPort.Open();
                    // Requested after the port is reopened, so the request goes out at the new
                    // settings; its four bytes are compared with the file below.
                    CodeSig = _VA500Sens.GetCodeSignature();                  //get the signature of the device 
                    for (int i = 0; i < NumPages; i++)
                    {
                        val[0] = (ushort)(i + PAGE_OFFSET);
                        // Reports the sector number minus one.
                        ReportUpdateSectorPos(val[0] - 1);
                        fSource.Read(Page, 0, PAGESIZE);

                        // Only the first full page is checked, because bVerify is cleared at once.
                        // A file shorter than 2048 bytes has no full page, so neither the check
                        // nor the 61000 write happens for it.
                        if (bVerify)
                        {
                            // Bytes 320 to 323 of the file must match the signature in
                            // BitConverter byte order. On any mismatch the device is reset and
                            // InvalidFlashFileException ends the update through the outer catch.
                            int j = 320;    //signature-address
                            
                            bVerify = false;
                            bval = BitConverter.GetBytes(CodeSig);
                            for (int k = 0; k < 4; k++)
                            {
                                if (bval[k] != Page[j])
                                {
                                    resetDeviceToBoot();

                                    throw new InvalidFlashFileException("Chosen file does not fit to device...");
                                }
                                j++;
                            }
                            v[0] = (ushort)(val[0] * PAGESIZE);

                            // Page count including a partial last page: 10000 bytes gives 4 full
                            // pages plus 1808 rest bytes, so 5.
                            v[1] = (ushort)NumPages;
                            if (RestBytes > 0)
                                v[1]++;

                            if (v[1] > 252)
                                v[1] = 252; //max modbus register count (<126)

                            // The longer timeout stays in force for the 61000 write and every page
                            // write, until it is set back to 1000 after the last page.
                            _VA500Sens.MBMaster.Transport.ReadTimeout = 7000;
                            _VA500Sens.WriteMultipleRegisters(61000, v);

                        }

                        // nLen is the read position inside Page and must restart at 0 for each
                        // page.
                        nLen = 0;

                        //send the block(s)
                        _VA500Sens.WriteMultipleRegisters(61010, val);      //inform the device for the new sector  
                        // cpBytetoUInt16 moves nLen forward to 2048, so each page takes nine
                        // writes to 61020: eight of 123 registers and one of 40.
                        while (nLen < Page.Length)
                        {
                            // Reported before packing, so this is the offset where the coming
                            // frame starts.
                            ReportUpdateDataBytePos(nLen);
                            ushort[] Y = cpBytetoUInt16(Page, ref nLen);
                            // Computed after packing, so the count already includes the frame
                            // about to be written.
                            ReportUpdateProgress((int)(dProgValMax * NumTxBytes));
                            _VA500Sens.WriteMultipleRegisters(61020, Y);
                        }
                        _VA500Sens.WriteMultipleRegisters(61030, val);      //inform the device that sector update is complete
                    }

                    //the rest of the bytes
                    if (RestBytes > 0)
                    {
                        // Reported before val[0] changes. With at least one full page it still
                        // holds NumPages+3, which is the new sector number minus one, matching the
                        // loop's reports.
                        ReportUpdateSectorPos(val[0]);
                        val[0] = (ushort)(NumPages + PAGE_OFFSET);
                        // Clearing the page makes every byte past RestBytes go out as zero,
                        // because the whole 2048-byte page is still sent.
                        for (int i = 0; i < PAGESIZE; i++)
                            Page[i] = 0;

                        fSource.Read(Page, 0, RestBytes);
                        nLen = 0;

                        _VA500Sens.WriteMultipleRegisters(61010, val);     //inform the device for the new sector  
                        while (nLen < Page.Length)
                        {
                            ushort[] Y = cpBytetoUInt16(Page, ref nLen);
                            _VA500Sens.WriteMultipleRegisters(61020, Y);
                            ReportUpdateProgress((int)(dProgValMax * NumTxBytes));
                        }
                        _VA500Sens.WriteMultipleRegisters(61030, val);     //inform the device that sector update is complete
                    }
                    // Restores the normal timeout and resets the device once more after the last
                    // page.
                    _VA500Sens.MBMaster.Transport.ReadTimeout = 1000;
                    resetDeviceToBoot();

                    if (serialPort.IsOpen)
                        serialPort.Close();
                }
            }
            catch (Exception ex)
            {
                bSuccess = false;
                ReportUpdateException(ex);
            }
            ReportUpdateResult(bSuccess);
        }



        /// <summary>
        /// Checks the file against GetCodeSigApp, erases the 64 KiB blocks that cover it, writes it
        /// in 240-byte chunks with WriteExtFlash, then resets the device. Writing fills the
        /// progress range from 0 to 50; the rest is reported only when the reset attempt throws.
        /// </summary>
        public void UpdateSensorETH(string filePath)
        {
            bool bSuccess = true;
            int nLen = 0;
            byte[] bVal;
            int NumPages = 0;
            double dProgValMax;
            int NumSectors = 0;
            uint addr = 0;
            // 120 registers hold exactly one 240-byte chunk.
            ushort[] buffer = new ushort[30*2*2];     //set buffer for ModBus register-data
            uint t = 0;

            try
            {
                StopKeepAliveTask();//USB/RN/ETH
                // Fetched before the file is opened, so a device that does not answer fails the
                // update before any erase.
                bVal = BitConverter.GetBytes(_VA500Sens.GetCodeSigApp());      //get the signature of the device
                using (FileStream fSource = File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    // Writing uses half of the bar; a 1000-byte file gives 0.05 per byte.
                    dProgValMax = (1.0d / fSource.Length) * 50.0d;             //used to calculate the progress-value for the progressbar

                    // Example: 1000 bytes gives 4 whole chunks plus 40 bytes, so length becomes 5
                    // and Page is 1200 bytes with the last 200 left at zero.
                    long length = fSource.Length / 240;     //number of complete buffers (thats the min. register-count)
                    if ((int)(fSource.Length % 240) > 0) length++; //remaining bytes

                    byte[] Page = new byte[length * 240];
                    fSource.Read(Page, 0, (int)fSource.Length);

                    // Same four-byte check at offset 320 as the serial path, but a mismatch throws
                    // without resetting the device.
                    int j = 320;
                    for (int k = 0; k < 4; k++)
                    {
                        if (bVal[k] != Page[j])
                            throw new InvalidFlashFileException("Chosen file does not fit to device...");
                        j++;
                    }
                    // Example: 150000 bytes gives 2 full blocks plus a remainder, so 3 blocks are
                    // erased, at 0, 65536 and 131072.
                    NumPages = (int)(fSource.Length / BLOCKSIZE); //set the number of pages (sectors!)
                    if((fSource.Length - (NumPages * BLOCKSIZE))>0f)NumPages++;   //set remaining PageSize if necessary

                    if (NumPages > 0)  //first erase the whole blocks
                    {
                        for (uint p = 0; p < NumPages; p++)
                        {
                            addr = p * BLOCKSIZE;
                            _VA500Sens.EraseExtFlash(addr, 1);     //1 => erase 32k or 64k block               
                            
                        }
                        addr += BLOCKSIZE;
                    }
                    //the rest have to be erased in sectors of 4k
                    for (uint p = 0; p < NumSectors; p++)
                    {
                        _VA500Sens.EraseExtFlash(addr, 0); //0 => erase 4k sector
                        addr += SECTSIZE;
                    }
                    // Writing starts again at address 0 once erasing is done.
                    addr = 0;

                    // Every write carries exactly 240 bytes, so the zero-padded tail is written to
                    // flash too.
                    while (nLen < length * 240)
                    {
                        MemCopyBytesToMB(ref buffer, 0, ref Page, nLen, 240);

                        _VA500Sens.WriteExtFlash(addr, buffer);

                        nLen = nLen + 240;
                        addr += 240;

                        ReportUpdateDataBytePos(nLen);
                        ReportUpdateProgress((int)(dProgValMax * nLen));
                    }
                    //if the flashing-procedure is complete, perform a reset
                    _VA500Sens.setFactoryMode();
                    // resetDeviceToBoot already swallows timeouts and invalid-operation errors, so
                    // the catch below runs only for other exception types. Otherwise the method
                    // ends without further progress reports.
                    try
                    {
                    resetDeviceToBoot();
                    }
                    catch
                    {
                        DateTime now = DateTime.Now;
                        int wait = 30;
                        int oldPos = (int)(dProgValMax * nLen);
                        // Progress rises from the point reached after writing by 50/30 ≈ 1.67 per
                        // second, reaching about 100 after 30 seconds.
                        double fac = (1d / (double)wait) * (50.0d);

                        t = 0;
                        // First phase: waits in steps of one second while GetStatusConn returns 0,
                        // for at most 30 steps.
                        while ((_VA500Sens.GetStatusConn() == 0) && (t < wait))
                        {
                            
                            Thread.Sleep(1000);
                            t++;
                            ReportUpdateProgress((int)(oldPos + (fac * t)));
                           
                        }

                        now = DateTime.Now; 
                        // Second phase: waits while GetStatusConn returns non-zero, until t
                        // reaches 50 in total. If this phase alone runs over 20 seconds, the
                        // update is marked failed.
                        while ((_VA500Sens.GetStatusConn() != 0) && (t < 50))
                        {
                            if ((DateTime.Now - now).TotalSeconds > 20) { bSuccess = false; break; }
                            Thread.Sleep(1000);
                            t++;
                            ReportUpdateProgress((int)(oldPos + (fac * t)));
                        }
                        // Set to 100 whatever the outcome of the waits.
                        ReportUpdateProgress(100);

                    }

                }
            }
            catch (Exception ex)
            {
                bSuccess = false;
                ReportUpdateException(ex);
            }
            ReportUpdateResult(bSuccess);
        }

        /// <summary>
        /// Erases flash from 0x08060000 with EraseFlash, then writes the file in 240-byte chunks,
        /// each preceded by its 32-bit target address. Afterwards it restores the timeout, calls
        /// setLanguage(0) and resets the device.
        /// </summary>
        public void UpdateFont(string filePath, SerialPort serialPort)
        {
            bool bSuccess = true;
            int nLen = 0;
            UInt32 nPage = 0;
            const UInt32 BaseAddr = 0x08060000;
            // Two address registers followed by 120 data registers per write.
            ushort[] bPage2KB = new ushort[122];

            try
            {
                StopKeepAliveTask();//USB/RN/ETH
                using (FileStream fSource = File.Open(filePath, FileMode.Open))
                {
                    double dProgMaxVal = (1.0d / fSource.Length) * 100.0d;
                    // Number of 2048-byte units that cover the file: 5000 bytes gives 3.
                    uint EraseSectorCount = (uint)(fSource.Length / PAGESIZE);
                    if ((uint)(fSource.Length % PAGESIZE) > 0) EraseSectorCount++;

                    // A failure while erasing or writing is reported here, and the timeout restore
                    // and setLanguage(0) below still run.
                    try
                    {
                        _VA500Sens.setFactoryMode();

                        _VA500Sens.MBMaster.Transport.ReadTimeout = 3000;
                        _VA500Sens.EraseFlash(BaseAddr, EraseSectorCount);      //erase all sectors first

                        // Rounded up to whole 240-byte chunks with a zero-filled tail, as in
                        // UpdateSensorETH.
                        long length = fSource.Length / 240;
                        if ((fSource.Length % 240) > 0) length++;

                        byte[] Page = new byte[length * 240];
                        fSource.Read(Page, 0, (int)fSource.Length);

                        while (nLen < length * 240)
                        {
                            //set the address-register
                            setU32(ref bPage2KB, 0, BaseAddr + nPage);

                            //fill the rest of the page-buffer with real data                  
                            MemCopyBytesToMB(ref bPage2KB, 2, ref Page, nLen, 240);

                            //transfer the fulfilled buffer to the destination-address
                            _VA500Sens.WriteMultipleRegisters(VA500_ModBusDefs.MOD_ADR_Write_FLASH, bPage2KB);

                            //increment offset-addresses
                            nLen = nLen + 240;
                            // Byte offset from BaseAddr, advancing 240 per write, so the third
                            // write goes to 0x08060000 + 480.
                            nPage += 240;

                            ReportUpdateDataBytePos(nLen);
                            ReportUpdateProgress((int)(dProgMaxVal * nLen));
                        }
                    }
                    catch (Exception exc)
                    {
                        bSuccess = false;
                        ReportUpdateException(exc);
                    }
                    // If either of these calls throws, the outer catch reports a second exception
                    // for the same run.
                    _VA500Sens.MBMaster.Transport.ReadTimeout = 1000;
                    _VA500Sens.setLanguage(0);
                }
            }
            catch (Exception ex)
            {
                bSuccess = false;
                ReportUpdateException(ex);
            }
            // The result is reported before the final reset; reset failures are swallowed and
            // never change it.
            ReportUpdateResult(bSuccess);
            try
            {
                _VA500Sens.resetDevice();
            }
            catch { }
        }

        /// <summary>
        /// Reads fixed fields from offset 312: five 32-bit values, then text of 16, 16, 16 and 48
        /// bytes ending at offset 427. The file must be longer than 428 bytes.
        /// </summary>
        public BootHeader getBootHdr(string filePath)
        {
            BootHeader bh = new BootHeader();
            char[] tmp = new char[48];
            string s;
            int stop;
            byte[] Page = new byte[PAGESIZE];   //read the total first page (2k)
            using (FileStream fSource = File.Open(filePath, FileMode.Open))
            {
                if (fSource.Length > (312 + 4 + 4 + 4 + 4 + 4 + (16 + 16 + 16 + 48)))
                    fSource.Read(Page, 0, 312 + 4 + 4 + 4 + 4 + 4 + (16 + 16 + 16 + 48));
                else
                    throw new InvalidFlashFileException("corrupt flash file.... (file is too small)");
            }
            // BitConverter reads in host byte order, little-endian on common hosts.
            bh.Length    = BitConverter.ToUInt32(Page, 312);
            bh.Crc       = BitConverter.ToUInt32(Page, 312 + 4);
            bh.CodeSig   = BitConverter.ToUInt32(Page, 312 + 4 + 4);
            bh.CodeVers  = BitConverter.ToUInt32(Page, 312 + 4 + 4 + 4);
            bh.PackDate  = BitConverter.ToUInt32(Page, 312 + 4 + 4 + 4 + 4);
            // Text starts at offset 332, and each byte becomes one char directly.
            int idx  =   (312+4+4+4+4+4);
            for (int i = 0; i < 16; i++)
                tmp[i] = (char)Page[idx++];

            // tmp holds 48 chars. During the three 16-byte fields, positions 16 to 47 are still
            // '\0', so IndexOf always finds an end within the first 17 characters.
            s = new string(tmp);
            stop = s.IndexOf('\0');
            bh.ProjectName = s.Substring(0, stop);

            for (int i = 0; i < 16; i++)
                tmp[i] = (char)Page[idx++];

            s = new string(tmp);
            stop = s.IndexOf('\0');
            bh.CompileDate = s.Substring(0, stop);

            for (int i = 0; i < 16; i++)
                tmp[i] = (char)Page[idx++];

            s = new string(tmp);
            stop = s.IndexOf('\0');
            bh.CompileTime = s.Substring(0, stop);

            for (int i = 0; i < 48; i++)
                tmp[i] = (char)Page[idx++];

            // The 48-byte field fills all of tmp, so it must contain its own '\0'. Without one,
            // IndexOf gives -1 and Substring throws ArgumentOutOfRangeException.
            s = new string(tmp);
            stop = s.IndexOf('\0');
            bh.CopyRight = s.Substring(0, stop);

            return bh;
        }

        /// <summary>
        /// Needs a file longer than 428 bytes but decodes only the first 16: four 32-bit values at
        /// offsets 0, 4, 8 and 12.
        /// </summary>
        public FontHeader getFontHdr(string filePath)
        {
            FontHeader fh = new FontHeader();
            byte[] Page = new byte[PAGESIZE];   //read the total first page (2k)
            using (FileStream fSource = File.Open(filePath, FileMode.Open))
            {
                if (fSource.Length > (428))
                    fSource.Read(Page, 0, 428);
                else
                    throw new InvalidFlashFileException("corrupt flash file.... (file is too small)");
            }
            fh.Length   = BitConverter.ToUInt32(Page, 0);
            fh.Crc      = BitConverter.ToUInt32(Page, 4);
            fh.Signature= BitConverter.ToUInt32(Page, 8);
            fh.Version  = BitConverter.ToUInt32(Page, 12);
            return fh;
        }

        
        /// <summary>
        /// Timeouts and InvalidOperationException are swallowed, so a missing reply does not stop
        /// the caller; any other exception reaches the caller.
        /// </summary>
        public void resetDeviceToBoot()
        {
            try
            {
                _VA500Sens.writeSecureRegister(MOD_ADR_RESET_DEV_TO_BOOT, 0);
            }
            catch(System.InvalidOperationException) { }
            catch(System.TimeoutException) { }
        }

        /// <summary>
        /// Packs the next frame of dat from index, moves index past it and adds the bytes taken to
        /// NumTxBytes. With 246 or more bytes left it returns 123 registers, with fewer it returns
        /// ceil(n/2) registers, and with none it returns null.
        /// </summary>
        private ushort[] cpBytetoUInt16(byte[] dat, ref int index)
        {
            int num_bytes = dat.Length - index;

            if (num_bytes >= MB_MAX_FRAME_DAT)
            {
                ushort[] u16 = new ushort[123];
                NumTxBytes = NumTxBytes + MB_MAX_FRAME_DAT;
                for (int i = 0; i < 123; i++)
                {
                    u16[i] = ToUInt16(dat, index);
                    index = index + 2;
                }
                return u16;
            }
            else if (num_bytes > 0)
            {
                ushort[] u16 = new ushort[(num_bytes / 2) + (num_bytes & 0x0001)];
                NumTxBytes = NumTxBytes + num_bytes;
                for (int i = 0; i < (num_bytes / 2); i++)
                {
                    u16[i] = ToUInt16(dat, index);
                    index = index + 2;
                }
                // An odd last byte becomes the high byte of a final register with a zero low byte:
                // 0xAB becomes 0xAB00 on a little-endian host.
                if ((num_bytes & 0x01) == 0x01)
                {
                    byte[] b = new byte[2];
                    b[0] = dat[index];
                    b[1] = 0;
                    u16[num_bytes / 2] = ToUInt16(b, 0);
                    index++;
                }
                return u16;
            }
            else
            {
                // Callers loop while index is below dat.Length, so moving index to the end stops
                // their loop.
                index = dat.Length;
                return null;
            }
        }

        /// <summary>
        /// Joins two bytes with dat[index] as the high byte: on a little-endian host 0x12, 0x34
        /// gives 0x1234.
        /// </summary>
        private ushort ToUInt16(byte[] dat, int index)
        {
            USHORT_UNION U16 = new USHORT_UNION();
            U16.byteVal0 = dat[index++];
            U16.byteVal1 = dat[index];
            return U16.ushortVal;
        }

        /// <summary>
        /// Stores val as two registers, high word first: on a little-endian host 0x080600F0 becomes
        /// src[index] = 0x0806 and src[index+1] = 0x00F0.
        /// </summary>
        public void setU32(ref ushort[] src, int index, UInt32 val)
        {
            byte[] b = BitConverter.GetBytes(val);
            src[index+1] = BitConverter.ToUInt16(b, 0);
            src[index]   = BitConverter.ToUInt16(b, 2);
        }

        /// <summary>
        /// Copies n bytes from Src at idxS into registers of des from idxD, four bytes per pass.
        /// Only whole multiples of 4 are copied, so 240 bytes fill 120 registers and 1 to 3
        /// leftover bytes are dropped.
        /// </summary>
        public void MemCopyBytesToMB(ref ushort[] des, int idxD, ref byte[] Src, int idxS, UInt32 n)
        {
            for (int i = 0; i < n / 4; i++)
            {
                des[idxD]   = ToUInt16(Src, idxS);  //des[0]
                idxS = idxS + 2;                    //Src[0]

                des[idxD +1]= ToUInt16(Src, idxS);  //des[1]
                idxS = idxS + 2;                    //Src[1]
                idxD = idxD + 2;                    //des[2]
            }
        }

        public void StartKeepAliveTask()
        {
            KeepAliveT = Task.Factory.StartNew(KeepAliveTask);
        }

        /// <summary>
        /// Blocks until the loop sees the cancelled token, which can take one more getVelocity call
        /// plus its one-second sleep. The token is reset afterwards, but the poll stays stopped
        /// until StartKeepAliveTask is called.
        /// </summary>
        private void StopKeepAliveTask()
        {
            if (KeepAliveT != null && !KeepAliveT.IsCompleted && !KeepAliveT.IsCanceled)
            {
                KeepAliveToken = new CancellationToken(true);
                KeepAliveT.Wait();
                KeepAliveToken = new CancellationToken(false);
            }
        }

        /// <summary>
        /// Any exception, including one from getVelocity, ends the loop quietly; after that
        /// StopKeepAliveTask finds the task completed and does nothing.
        /// </summary>
        private void KeepAliveTask()
        {
            try
            {
                while (true)
                {
                    KeepAliveToken.ThrowIfCancellationRequested();
                    _VA500Sens.getVelocity();
                    Thread.Sleep(1000);
                }
            }
            catch
                (OperationCanceledException)
            {
                return;
            }
            catch
            {
                return;
            }
        }
    }//eoc

    /// <summary>
    /// Thrown by the header methods when a file is too small and by the sensor update methods when
    /// the signature does not match.
    /// </summary>
    public class InvalidFlashFileException : Exception
    {
        public InvalidFlashFileException()
        {
        }

        public InvalidFlashFileException(string message)
            : base(message)
        {
        }

        public InvalidFlashFileException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
    /// <summary>
    /// Filled by getBootHdr from fixed offsets starting at 312.
    /// </summary>
    public struct BootHeader
    {
        public uint Length;         //Length of the file in bytes (header + data)
        public uint Crc;            //checksum of all data-bytes (crc32)
        public uint CodeSig;        //signature of parent
        public uint CodeVers;       //version of parent
        public uint PackDate;       //in the old style <HW-Revision><HardwareID><DDMMYY>
        public DateTime   PackDateW;
        public string ProjectName;
        public string CompileDate;
        public string CompileTime;
        public string CopyRight;
    }
    /// <summary>
    /// Filled by getFontHdr from the first 16 bytes of a font file.
    /// </summary>
    public struct FontHeader
    {
        public uint Length;         //Length of the file in bytes (binary-file size+32 bytes for signature)
        public uint Crc;            //checksum of all data-bytes (crc32)
        public uint Signature;      //standard signature
        public uint Version;
    }
}
