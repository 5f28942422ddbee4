/*
 * Reads or patches a slice of a fixed 293-byte config block through IXNetConfigReadWrite2. Each
 * call fetches the whole block first, and a write copies the slice in and then writes the full
 * block back.
 */
using System;
using System.Windows.Forms;

namespace XNetSocketClient
{
    class XNetConfig_Device
    {
        public const int TOTAL_LEN = 293;
		
		public static byte[] ReadDevBuf(IXNetConfigReadWrite2 rw, int index, int len)
		{
			byte[] totalBuf=new byte[TOTAL_LEN];

            rw.Config_Read(totalBuf);
		
			byte[] devBuf=new byte[len];
			Array.Copy(totalBuf,index, devBuf,0,devBuf.Length);
			return devBuf;			
		}
		
		/// <summary>
		/// Read-modify-write keeps bytes outside the slice intact; index plus devbuf length must
		/// not pass 293, or Array.Copy throws.
		/// </summary>
		public static void WriteDevbuf(IXNetConfigReadWrite2 rw, int index, byte[] devbuf) 
		{
			byte[] totalBuf=new byte[TOTAL_LEN];

            rw.Config_Read(totalBuf);
			Array.Copy(devbuf,0, totalBuf,index,devbuf.Length);
			
			rw.Config_Write(totalBuf);
		}
    }
}
