/*
 * Command channel contract covering command sending, a CommandReserved event, server init and
 * exit, and an IWait for exit.
 */
using QuaveZa.Threading;

namespace QuaveZa.Framework.AppServer
{
	public interface ICmdTransfer
	{
		void SendCommand(InvokeCommandEvnetArgs args);

		IWait GetWaitForExit();
		void ServerInit();
		void ServerExit();
		
		event InvokeCommandEventHandler CommandReserved;
	}
}
