using System;

// The host's part of the start: Unity would load the scene and run its frame loop.
public static class Program
{
    public static int Main(string[] args)
    {
        Console.WriteLine("Host: the engine stand-in's frame loop is not in the build yet.");
        return 0;
    }
}
