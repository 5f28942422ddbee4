/*
 * Moves a byte buffer to or from a numbered PLC stream object through _net, in three styles. The
 * first uses a temporary file with asynchronous commands and polls until done. The second uses a
 * thread-pool worker that sends packets while the caller polls progress. The third is a plain
 * synchronous packet loop. Each transfer issues an apply command first (for reads, this returns
 * the length) and then begin commands carrying the file offset. The progress callback gets
 * (length, offset) and returns false to stop. Two locks serialize the temp-file transfers and the
 * worker transfers separately.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;

namespace XNetSocketClient
{
    public class XNetStream
    {
        public XNet _net;

        public XNetStream(XNet net)
        {
            _net = net;
        }

        /// <summary>
        /// Both file-based methods share one temp file path, so this lock keeps one transfer from
        /// overwriting another's file.
        /// </summary>
        private object _fileLock = new object();
        private object _tcpLock = new object();

        /// <summary>
        /// Polls getStatus in a tight loop with no delay. It returns the offset from stop when
        /// progress says false, or the offset once it equals length. When progress is null, only
        /// reaching length or an exception ends the loop.
        /// </summary>
        private int wait(int fileNo, int length, Func<int, int> getStatus, Func<int, int> stop, Func<int, int, bool> progress)
        {
            while (true)
            {
                int offset = getStatus(fileNo);

                //检测是否中断
                if (progress != null)
                {
                    if (!progress(length, offset))
                    {
                        offset = stop(fileNo);
                        return offset;
                    }
                }

                //长度出错
                if (offset > length) throw new IndexOutOfRangeException("file offset is larger than file length");

                //传输完成
                if (offset == length) return offset;
            }
        }
        private int GetReadWriteStatusByFile(int fileNo)
        {
            int file_pos;
            _net.Cmd_Stream_ReadWrite_Status(ObjType.Stream_PLC, fileNo, out file_pos);
            return file_pos;
        }
        private int StopReadWriteByFile(int fileNo)
        {
            int file_pos;
            _net.Cmd_Stream_Stop(ObjType.Stream_PLC, fileNo, out file_pos);
            return file_pos;
        }

        /// <summary>
        /// Returns the offset reached, which is below buf.Length if progress asked to stop.
        /// </summary>
        internal int Write_byfile(int fileNo, byte[] buf, Func<int, int, bool> progress)
        {
            lock (_fileLock)
            {
                // The data goes through this temp file, whose path is handed to the asynchronous
                // write command.
                string str_tempfile = Application.StartupPath + "\\tmp\\d.dat";
                File.WriteAllBytes(str_tempfile, buf);

                _net.Cmd_Stream_Apply_Write(ObjType.Stream_PLC, fileNo, buf.Length, 0, buf.Length);
                _net.Cmd_Stream_Begin_Write_async(ObjType.Stream_PLC, fileNo, 0, str_tempfile);

                int offset = wait(fileNo, buf.Length, GetReadWriteStatusByFile, StopReadWriteByFile, progress);
                File.Delete(str_tempfile);
                return offset;
            }
        }
        internal int Read_byfile(int fileNo, out byte[] buf, Func<int, int, bool> progress)
        {
            lock (_fileLock)
            {
                buf = null;

                string str_tempfile = Application.StartupPath + "\\tmp\\d.dat";
                // Empties the temp file before the asynchronous read fills it.
                File.WriteAllBytes(str_tempfile, new byte[] { });

                int dwrecv;
                // The apply command reports the stream length, which becomes the target offset for
                // wait.
                _net.Cmd_Stream_Apply_Read(ObjType.Stream_PLC, fileNo, out dwrecv);
                _net.Cmd_Stream_Begin_Read_async(ObjType.Stream_PLC, fileNo, 0, str_tempfile);

                dwrecv = wait(fileNo, dwrecv, GetReadWriteStatusByFile, StopReadWriteByFile, progress);

                buf = File.ReadAllBytes(str_tempfile);
                // This length check runs only in debug builds.
                Debug.Assert(dwrecv == buf.Length, string.Format("接收缓冲长度{0},文件长度{1}", dwrecv, buf.Length));

                File.Delete(str_tempfile);
                return dwrecv;
            }
        }

        enum CommStatus
        {
            Comming,
            Stopping,
            Stopped,
        }

        /// <summary>
        /// Transfer state shared between the polling caller and the worker. TotalBufOffset counts
        /// the bytes already done, and PackageBuf is one reused window of up to
        /// DefaultPerPackageLen bytes.
        /// </summary>
        class CommEnv
        {
            public byte[] TotalBuf;
            public int TotalBufOffset;
            public ArraySlice<byte> PackageBuf;
            public CommStatus TcpCommStatus;

            public static int DefaultPerPackageLen = 20 * 1024;

            public CommEnv()
            {
                PackageBuf = ArraySlice.New(new byte[DefaultPerPackageLen], 0, DefaultPerPackageLen);
            }

            /// <summary>
            /// Sizes the window to what remains, capped at the package length. For example, with
            /// 50000 total and offset 40960, 9040 remain, which is under 20480, so the window is
            /// 9040.
            /// </summary>
            public void CalcPackageBuf()
            {
                int PackageLen = TotalBuf.Length - TotalBufOffset;
                if (PackageLen > DefaultPerPackageLen) PackageLen = DefaultPerPackageLen;
                PackageBuf.Length = PackageLen;
            }

            /// <summary>
            /// Called only after a packet succeeds, so the offset never counts a failed packet.
            /// </summary>
            public void AddTotalBufOffset()
            {
                TotalBufOffset += PackageBuf.Length;
            }

            public void TotalBufToPackageBuf()
            {
                PackageBuf.Assign(TotalBuf, TotalBufOffset, PackageBuf.Length);
            }
            public void PackageBufToTotalBuf()
            {
                PackageBuf.CopyTo(TotalBuf, TotalBufOffset);
            }

            /// <summary>
            /// Only Stopping ends the loop early. Otherwise the loop runs until every byte is done.
            /// </summary>
            public bool NeedComm()
            {
                return TcpCommStatus != CommStatus.Stopping
                        && TotalBufOffset < TotalBuf.Length;
            }
        }


        /// <summary>
        /// The worker sends packets through commAct while this thread polls with wait. Both sides
        /// share env and threadException through the closures.
        /// </summary>
        private void ReadWrite(CommEnv env, int fileNo, Func<int, int, bool> progress, Action commAct)
        {
            System.Exception threadException = null;

            //自定义中断
            Func<int, int> Stop =
                (fileNoIndex) =>
                {
                    // The worker sees this flag at its next NeedComm check, so the packet in
                    // progress still finishes first.
                    env.TcpCommStatus = CommStatus.Stopping;
                    return env.TotalBufOffset;
                };

            //获取状态
            Func<int, int> GetStatus =
                (fileNoIndex) =>
                {
                    // Rethrows the worker's failure on the calling thread, where it leaves wait.
                    if (threadException != null) throw threadException;
                    return env.TotalBufOffset;
                };

            // Set by the worker when it ends, so a stopped transfer returns only after the packet
            // under way is done.
            var workerDone = new ManualResetEvent(false);
            lock (_tcpLock)
            {
                // Set before the worker starts, so a stop asked at the first poll is not lost.
                env.TcpCommStatus = CommStatus.Comming;
                ThreadPool.QueueUserWorkItem(
                    (obj) =>
                    {
                        while (env.NeedComm())
                        {
                            env.CalcPackageBuf();
                            try
                            {
                                commAct();
                                env.AddTotalBufOffset();
                            }
                            catch (System.Exception tex)
                            {
                                // Stops the loop at the failed packet, with the offset left at the
                                // last packet that succeeded.
                                threadException = tex;
                                break;
                            }
                        }
                        env.TcpCommStatus = CommStatus.Stopped;
                        workerDone.Set();
                    });

                wait(fileNo, env.TotalBuf.Length, GetStatus, Stop, progress);
                // Blocks until the worker has left its loop, so env is no longer changed once this
                // method returns.
                workerDone.WaitOne();
            }
        }


        /// <summary>
        /// With an empty buf, NeedComm is false at once and wait returns immediately, because 0
        /// equals the length.
        /// </summary>
        public void Write(int fileNo, byte[] buf, Func<int, int, bool> progress)
        {
            CommEnv env = new CommEnv();
            env.TotalBuf = buf;

            _net.Cmd_Stream_Apply_Write(ObjType.Stream_PLC, fileNo, buf.Length, 0, buf.Length);

            ReadWrite(env, fileNo, progress,
                () =>
                {
                    // Copies the current window out of buf before sending it at that offset.
                    env.TotalBufToPackageBuf();

                    _net.Cmd_Stream_Begin_Write_sync(ObjType.Stream_PLC, fileNo, env.TotalBufOffset, env.PackageBuf);
                });
        }

        public void Read(int fileNo, out byte[] buf, Func<int, int, bool> progress)
        {
            int dwrecv;
            _net.Cmd_Stream_Apply_Read(ObjType.Stream_PLC, fileNo, out dwrecv);

            CommEnv env = new CommEnv();
            // Zero-filled, so if the transfer is stopped early, the bytes past the last finished
            // packet stay 0.
            env.TotalBuf = new byte[dwrecv];

            ReadWrite(env, fileNo, progress,
                () =>
                {
                    _net.Cmd_Stream_Begin_Read_sync(ObjType.Stream_PLC, fileNo, env.TotalBufOffset, env.PackageBuf);
                    // Copies the packet into TotalBuf at the same offset. The worker advances the
                    // offset only after this copy.
                    env.PackageBufToTotalBuf();
                });

            buf = env.TotalBuf;
        }

        /// <summary>
        /// Sends packets synchronously on the calling thread with no way to stop. For example,
        /// 50000 bytes go as 20480, 20480 and 9040 at offsets 0, 20480 and 40960.
        /// </summary>
        public void Write(int fileNo, byte[] buf)
        {
            _net.Cmd_Stream_Apply_Write(ObjType.Stream_PLC, fileNo, buf.Length, 0, buf.Length);

            ArraySlice<byte> ArrayBuf = ArraySlice.New(buf);

            int FilePos = 0;
            int Length = buf.Length;
            while (Length > 0)
            {
                ArraySlice<byte> PackageBuf = ArrayBuf.Slice(FilePos, (Length > CommEnv.DefaultPerPackageLen ? CommEnv.DefaultPerPackageLen : Length));

                _net.Cmd_Stream_Begin_Write_sync(ObjType.Stream_PLC, fileNo, FilePos, PackageBuf);

                FilePos += PackageBuf.Length;
                Length -= PackageBuf.Length;
            }
        }
        /// <summary>
        /// Reads synchronously in packets of up to 32768 bytes, so 70000 bytes arrive as 32768,
        /// 32768 and 4464.
        /// </summary>
        public void Read(int fileNo, out byte[] buf)
        {
            int dwrecv;
            _net.Cmd_Stream_Apply_Read(ObjType.Stream_PLC, fileNo, out dwrecv);
            buf = new byte[dwrecv];

            int DefaultPerPackageLen = 32768;
            int FilePos = 0;
            while (dwrecv > 0)
            {
                // Each packet window covers buf at FilePos, so the read lands at its matching
                // position in the result.
                ArraySlice<byte> PackageBuf = ArraySlice.New(buf, FilePos, (dwrecv < DefaultPerPackageLen ? dwrecv : DefaultPerPackageLen));
                _net.Cmd_Stream_Begin_Read_sync(ObjType.Stream_PLC, fileNo, FilePos, PackageBuf);

                FilePos += PackageBuf.Length;
                dwrecv -= PackageBuf.Length;
            }
        }
    }
}
