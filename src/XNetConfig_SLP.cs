/*
 * Converts SLP settings to and from a 414-byte block. The fields take 350 bytes in a fixed order:
 * a flag byte, a save-mode byte, a 32-byte name, two 8-byte passwords, eight 32-byte user slots, 4
 * IP bytes and a 40-byte server name. The remaining 64 bytes, the size RESERVED names, stay zero.
 * FromBuf reads the fields in the same order that ToBuf writes them, so the two must change
 * together.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

namespace XNetSocketClient
{
	public class XNetConfig_SLP
	{
        const int LEN_NAME =32;
        const int LEN_PSW = 8;
        const int COUNT_ENABLE_USER =8;
        const int LEN_SERVER_IP = 4;
        const int LEN_SERVER_NAME = 40;
        const int RESERVED = 64;
        public	const int TOTAL_LEN = 414;

        public static void FromBuf(byte[] buf,
			out bool enableRemote,
			out int ethernetnum,
			out int savemode, 
			out string username,
			out string userpsw,
			out string devpsw,
			out List<string> enableusers,
			out string serverIP,
			out string serverName)
        {
            MemoryStream ms = new MemoryStream(buf);
            BinaryReader br = new BinaryReader(ms);
			
			// The top bit holds the remote flag and the low seven bits hold the ethernet number,
			// mirroring the 0x80 that ToBuf sets.
			BitInt b=new BitInt(br.ReadByte());
			enableRemote=(b.GetBits(7,1)==1);
			ethernetnum = b.GetBits(0, 7);
			
			savemode=br.ReadByte();
			
			username=XNetUtility.StringFromBuf(br.ReadBytes(LEN_NAME));
			userpsw=XNetUtility.StringFromBuf(br.ReadBytes(LEN_PSW));
			devpsw=XNetUtility.StringFromBuf(br.ReadBytes(LEN_PSW));
			// Blank slots are skipped, so the list holds only filled names, in slot order, and may
			// be shorter than eight.
			enableusers = new List<string>(); 
			for(int i = 0; i <COUNT_ENABLE_USER; i++)
			{
				string name = XNetUtility.StringFromBuf(br.ReadBytes(LEN_NAME));
                if (string.IsNullOrEmpty(name))
                    continue;
                
                enableusers.Add(name);
			}

            byte address = br.ReadByte();

            byte b1 = br.ReadByte();
            byte b2 = br.ReadByte();
            byte b3 = br.ReadByte();
            serverIP = string.Format("{0}.{1}.{2}.{3}", address, b1, b2, b3);

			byte[] arrSrvName=br.ReadBytes(LEN_SERVER_NAME);
			if(arrSrvName[LEN_SERVER_NAME-1]!=0)
				Array.Resize<byte>(ref arrSrvName,arrSrvName.Length+1);
			
			// Trimming removes zero padding at both ends, so a name shorter than 40 bytes comes
			// back without trailing nulls.
			serverName = System.Text.Encoding.ASCII.GetString(arrSrvName).Trim(new char[]{'\0'});
        }
		
		public static byte[] ToBuf(bool enableRemote,
			int ethernetnum,
			int savemode, 
			string username,
			string userpsw,
			string devpsw,
			List<string> enableusers,
			string serverIP,
			string serverName)
        {
            MemoryStream ms = new MemoryStream();
            BinaryWriter bw = new BinaryWriter(ms);
			
			int b=ethernetnum;
			// For example, ethernetnum 5 with enableRemote true writes 0x85.
			b=(enableRemote?(0x80|b):b);
            bw.Write((byte)b);

			bw.Write((byte)savemode);
			bw.Write(XNetUtility.StringToBuf(username,LEN_NAME));
			bw.Write(XNetUtility.StringToBuf(userpsw,LEN_PSW));
			bw.Write(XNetUtility.StringToBuf(devpsw,LEN_PSW));

			// Only the first eight users are written; any fewer are followed by zero-filled
			// 32-byte slots, so this section is always 256 bytes.
			int count=Math.Min(COUNT_ENABLE_USER,enableusers.Count);
			for(int i=0;i<count;i++)
			{
				bw.Write(XNetUtility.StringToBuf(enableusers[i], LEN_NAME));
			}
			if(enableusers.Count<COUNT_ENABLE_USER)
			{
				bw.Write(new byte[(COUNT_ENABLE_USER-enableusers.Count)*LEN_NAME]);
			}

            // Needs at least four parts, or indexing throws; a part outside 0 to 255 makes
            // byte.Parse throw.
            string[] parts = serverIP.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
            bw.Write(byte.Parse(parts[0]));
            bw.Write(byte.Parse(parts[1]));
            bw.Write(byte.Parse(parts[2]));
            bw.Write(byte.Parse(parts[3]));

			byte[] buffer=System.Text.Encoding.ASCII.GetBytes(serverName);
			if(buffer.Length>LEN_SERVER_NAME)
				throw new Exception("server name too long");
			
			// The name is written without padding, so its length varies here.
			bw.Write(buffer);

            byte[] retValue = ms.ToArray();
            // Resizing pads with zeros up to 414. For example, a three-character name leaves 313
            // written bytes, and 101 zeros are added.
            Array.Resize<byte>(ref retValue, TOTAL_LEN);

            return retValue;
		}
    }
}
