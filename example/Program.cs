using System;

// Reads one command a line from standard input and prints what it shows; the game's log goes to standard error.
public static class Program
{
    public static void Main()
    {
        var host = new Host();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            Console.WriteLine("> " + line);
            string output = host.Run(line);
            if (output != "")
                Console.WriteLine(output);
        }
    }
}
