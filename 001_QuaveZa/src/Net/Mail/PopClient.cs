/*
 * POP client enums for failure reasons, including USER and PASS rejection, and for session states
 * following the POP3 Authorization, Transaction and Update stages.
 */
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Security;
using System.Net.Sockets;
using QuaveZa.Text;

namespace QuaveZa.Net.Mail
{
	public enum PopClientErrorReason
	{
		ResponseFormatInvalid,
		ResponseIsNotOK,
		EndOfStream,
		Other,
		UserFailed,
		PassFailed,
	}

	public enum PopClientStatus
	{
		None,
		Authorization,
		Transaction,
		Update,
		Closed,
	}
}
