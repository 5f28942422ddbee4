/*
 * Declares a byte-level connection contract: connect, close, check state, and send or receive byte
 * ranges with timeouts.
 */
using System.Net.Sockets;

namespace XNetSocketClient
{
	public interface IComm
	{
		int     ReceiveTimeout {get;set;}
		
		bool       Connect();
		void       Close();
		bool       IsConnect();
		
		 
		int       Send(byte[] buf, int offset, int size);
		 
		int       Recv(byte[] buf, int offset, int size);
		int       Recv(byte[] buf, int recvTimeout);		
	}	
}
