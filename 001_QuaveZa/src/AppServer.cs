/*
 * Carries InvokeCommandEvnetArgs values between processes over a .NET Remoting IPC channel. The
 * instance that calls ServerInit files itself in CmdTransferService's static table under its port
 * name and object URI, opens the channel and publishes CmdTransferService as a singleton. Any
 * other instance with the same names reaches that singleton through a proxy. The singleton looks
 * up the filed instance and calls its SendCommand, which raises CommandReserved locally in the
 * server process. ServerExit closes the channel and removes the table entry, and it is valid only
 * after ServerInit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Runtime.Serialization.Formatters;
using System.Security.Principal;
using QuaveZa.Windows;

namespace QuaveZa
{
	namespace Framework.AppServer
	{
		/// <summary>
		/// .NET Remotingのipcを使用して、<see cref="T:QuaveZa.InvokeCommandEvnetArgs"/>型の値を送受信する型。
		/// </summary>
		public class CmdTransfer_Ipc : ICmdTransfer
		{
			/// <summary>
			/// <see cref="M:QuaveZa.Framework.AppServer.CmdTransferService.SendCommand"/>でコマンドを受信したときに発生するイベントを公開する。
			/// </summary>
			public event InvokeCommandEventHandler CommandReserved;

			private string portName;
			private string objectUri;

			/// <summary>
			/// 既定のポート名とオブジェクトURIで初期化された<see cref="T:QuaveZa.Framework.AppServer.CmdTransfer_Ipc"/>の新しいインスタンスを取得する。
			/// </summary>
			public static ICmdTransfer GetDefaultInstance()
			{
				string portName = AppServer.GetDefaultPortName();
				string objectUri = AppServer.GetDefaultServerName();
				return new CmdTransfer_Ipc(portName, objectUri);
			}

			/// <summary>
			/// <see cref="T:QuaveZa.Framework.AppServer.CmdTransfer_Ipc"/>の新しいインスタンスを初期化する。
			/// </summary>
			/// <param name="portName">ポート名。</param>
			/// <param name="objectUri">オブジェクトURI。</param>
			public CmdTransfer_Ipc(string portName, string objectUri)
			{
				if (portName == null) throw new ArgumentNullException("portName");
				if (objectUri == null) throw new ArgumentNullException("objectUri");
				this.portName = portName;
				this.objectUri = objectUri;
			}

			/// <inheritdoc/>
			public void SendCommand(InvokeCommandEvnetArgs args)
			{
				// A null service means this instance owns the server channel, so the command is
				// raised here instead of being sent across processes.
				ICmdTransferService service = GetService();
				if (service == null)
				{
					if (CommandReserved != null) CommandReserved(this, args);
				}
				else
				{
					// The proxy's ProcessID is read in the server process, so this passes the
					// server's process ID to AllowSetForegroundWindow before the command is sent.
					Win32Api.AllowSetForegroundWindow(service.ProcessID);
					service.SendCommand(portName, objectUri, args);
				}
			}

			/// <inheritdoc/>
			public IWait GetWaitForExit()
			{
				ICmdTransferService service = GetService();
				// Only a client instance can wait; an instance whose channel is open throws here.
				if (service == null) throw new InvalidOperationException();
				int processID = service.ProcessID;
				// The caller gets null when the server reports this same process, so it must
				// handle that case.
				if (processID == Process.GetCurrentProcess().Id)
					return null;
				return new WaitForExit(Process.GetProcessById(processID));
			}

			/// <inheritdoc/>
			public void ServerInit()
			{
				// A second ServerInit without a ServerExit in between throws.
				if (channel != null) throw new InvalidOperationException();
				// The entry is filed before the channel opens, so a call arriving on the new
				// channel always finds its target. A duplicate port and URI pair throws from
				// Dictionary.Add.
				CmdTransferService.Register(portName, objectUri, this);

				IDictionary properties = new Hashtable();
				properties["name"] = portName;
				properties["portName"] = portName;
				using (WindowsIdentity identity = WindowsIdentity.GetCurrent())
				{
					// authorizedGroup is set to the current Windows account name, so only that
					// account may connect to the channel.
					properties["authorizedGroup"] = identity.Name;
				}
				BinaryServerFormatterSinkProvider provider = new BinaryServerFormatterSinkProvider();
				// TypeFilterLevel.Low limits what the binary formatter will deserialize from
				// incoming calls.
				provider.TypeFilterLevel = TypeFilterLevel.Low;

				channel = new IpcServerChannel(properties, provider);
				ChannelServices.RegisterChannel(channel, false);
				RemotingConfiguration.RegisterWellKnownServiceType(typeof(CmdTransferService), objectUri, WellKnownObjectMode.Singleton);
			}

			/// <inheritdoc/>
			public void ServerExit()
			{
				if (channel == null) throw new InvalidOperationException();
				ChannelServices.UnregisterChannel(channel);
				channel = null;

				CmdTransferService.Unregister(portName, objectUri);
			}

			ICmdTransferService GetService()
			{
				if (channel == null)
				{
					string uri = String.Format("ipc://{0}/{1}", portName, objectUri);
					return (ICmdTransferService)Activator.GetObject(typeof(CmdTransferService), uri);
				}
				return null;
			}

			/// <summary>
			/// Owns a Process for the server. WaitOne returns whether it exited within the timeout,
			/// which is clamped to int.MaxValue milliseconds. After Dispose, WaitOne throws
			/// InvalidOperationException.
			/// </summary>
			class WaitForExit : IWait
			{
				public WaitForExit(Process process)
				{
					this.process = process;
				}

				public bool WaitOne(TimeSpan timeout)
				{
					if (process == null) throw new InvalidOperationException();
					return process.WaitForExit((int)Math.Min(timeout.TotalMilliseconds, int.MaxValue));
				}

				public void Dispose()
				{
					if (process == null) return;
					process.Dispose();
					process = null;
				}

				Process process;
			}

			/// <summary>
			/// Null marks a client and non-null marks a running server; GetService, ServerInit and
			/// ServerExit all branch on it.
			/// </summary>
			IpcServerChannel channel;
		}


		/// <summary>
		/// 実際にプロセス間通信に使用するオブジェクト。
		/// </summary>
		public class CmdTransferService : MarshalByRefObject, ICmdTransferService
		{
			/// <summary>
			/// 指定したポートとオブジェクトURIの<see cref="T:QuaveZa.CmdTransfer_Ipc"/>に、指定した<see cref="T:QuaveZa.InvokeCommandEvnetArgs"/>値を送信する。
			/// </summary>
			/// <param name="portName">ポート名。</param>
			/// <param name="objectUri">オブジェクトURI。</param>
			/// <param name="args">コマンドの引数。</param>
			public void SendCommand(string portName, string objectUri, InvokeCommandEvnetArgs args)
			{
				// A port and URI pair that was never registered throws KeyNotFoundException back
				// to the caller.
				CmdTransfer_Ipc transfer = transfers[ToKey(portName, objectUri)];
				transfer.SendCommand(args);
			}

			/// <inheritdoc/>
			public int ProcessID
			{
				// Evaluated in the process that hosts the service, because the object is marshaled
				// by reference.
				get { return Process.GetCurrentProcess().Id; }
			}

			/// <summary>
			/// 指定したポートとオブジェクトURIの<see cref="T:QuaveZa.CmdTransfer_Ipc"/>を登録する。
			/// </summary>
			public static void Register(string portName, string objectUri, CmdTransfer_Ipc value)
			{
				lock (transfers)
				{
					transfers.Add(ToKey(portName, objectUri), value);
				}
			}

			/// <summary>
			/// 指定したポートとオブジェクトURIの<see cref="T:QuaveZa.CmdTransfer_Ipc"/>の登録を解除する。
			/// </summary>
			public static void Unregister(string portName, string objectUri)
			{
				lock (transfers)
				{
					transfers.Remove(ToKey(portName, objectUri));
				}
			}

			static ValuePair<string, string> ToKey(string portName, string objectUri)
			{
				return new ValuePair<string, string>(portName, objectUri);
			}

			/// <summary>
			/// Shared by every instance in the process and guarded by locking the dictionary
			/// itself.
			/// </summary>
			static readonly Dictionary<ValuePair<string, string>, CmdTransfer_Ipc> transfers = new Dictionary<ValuePair<string, string>, CmdTransfer_Ipc>();
		}
	}
}
