// Stands in for the device's share sheet plugin: Share keeps the share in NativeShare.LastShare (file,
// subject, text) for a test to read, and prints it.
using UnityEngine;

public class NativeShare
{
	// Test-facing: the last share sent to the device.
	public static NativeShare LastShare;

	public string File;
	public string Subject;
	public string Text;

	public NativeShare AddFile(string filePath, string mime = null)
	{
		File = filePath;
		return this;
	}

	public NativeShare SetSubject(string subject)
	{
		Subject = subject;
		return this;
	}

	public NativeShare SetText(string text)
	{
		Text = text;
		return this;
	}

	public void Share()
	{
		LastShare = this;
		Debug.Log("[NativeShare] share file: " + File + ", subject: " + Subject + ", text: " + Text);
	}
}
