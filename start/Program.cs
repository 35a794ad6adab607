// The program's start: the host's part of what Unity does when it loads the boot scene.
using System;

public static class Program
{
	public static int Main(string[] args)
	{
		Console.WriteLine("DorsaLor start: the engine stand-in is not in the build yet.");
		return 0;
	}
}
