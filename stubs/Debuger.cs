// Stands in for the Debuger logging switch: only the static flag that src sets is kept.
public static class Debuger
{
	public static bool EnableLog;
}
