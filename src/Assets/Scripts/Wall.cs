/// <summary>
/// A single global int shared across the program, starting at -1.
/// </summary>
public static class Wall
{
	public static int side = -1;
}
