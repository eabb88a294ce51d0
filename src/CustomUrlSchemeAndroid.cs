// The katana:// link that launched the Android activity, handed over by the activity's intent.
// This program runs on the desktop, where no activity hands one over: links arrive through SocketServer's listener.
public static class CustomUrlSchemeAndroid
{
	/// <summary>
	/// Always returns null, whatever clear is, so callers must handle a null link.
	/// </summary>
	public static string GetLaunchedUrl(bool clear)
	{
		return null;
	}
}
