/*
 * Choices for application lifetime: stay resident, exit after a delay, or exit immediately.
 */
namespace QuaveZa.Framework.AppServer
{
	public enum AppServer_ExitMode
	{
		// アプリケーション常駐
		Resident,
		// アプリケーションを一定時間後に終了
		ExitDelay,
		// アプリケーション即時終了
		Exit,
	}
}
