/*
 * Sends a command to a port name and object URI, and exposes the process ID of the connection
 * target.
 */
namespace QuaveZa.Framework.AppServer
{
	public interface ICmdTransferService
	{
		/// <summary>
		/// 接続先プロセスIDを取得します。
		/// </summary>
		int ProcessID { get; }

		void SendCommand(string portName, string objectUri, InvokeCommandEvnetArgs args);
	}
}
