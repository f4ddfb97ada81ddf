/// <summary>
/// Debug counter that Options.ClickVersion counts down on each tap of the version label.
/// </summary>
public static class Testling {
	public static int active = 10;
}
