using System;

// Plays the game from standard input: one action a line (see README.md), echoed, then carried out.
Host.Load();
for (var line = Console.ReadLine(); line != null; line = Console.ReadLine())
{
    if (line.Trim().Length == 0)
        continue;
    Console.WriteLine("> " + line);
    var output = Host.Run(line);
    if (output.Length > 0)
        Console.WriteLine(output);
}
