/// <summary>
/// State of the cloud save as SocialManager.GetCloudState reports it.
/// </summary>
public enum CloudState {
	AllOk,
	NoInternet,
	Error,
	NoGameCenter
}
