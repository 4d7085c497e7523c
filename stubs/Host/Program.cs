// Stand-in for Unity's player executable: loads the main scene, then reads one command a line from standard input.
using System;

public static class Program
{
    public static void Main(string[] args)
    {
        Console.OutputEncoding = System.Text.Encoding.UTF8;
        HostConsole host = new HostConsole(args.Length > 0 ? int.Parse(args[0]) : Environment.TickCount);
        Console.Write(host.Execute("screen"));
        string line;
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            if (Console.IsInputRedirected)
            {
                Console.WriteLine("> " + line);
            }
            Console.Write(host.Execute(line));
        }
    }
}
