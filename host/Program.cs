// The console program that plays Unity's part: boots the game, then reads the player's commands,
// one a line, on standard input (see README.md).
using System;

public static class Program
{
    public static int Main(string[] args)
    {
        GameHost host = GameHost.Boot();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            try
            {
                if (!host.Command(line))
                {
                    break;
                }
            }
            catch (Exception e) when (e is ArgumentException || e is FormatException || e is IndexOutOfRangeException)
            {
                Console.WriteLine("error: " + e.Message);
            }
        }
        host.Quit();
        return 0;
    }
}
