// The start: builds scene "game1", then reads button presses and waits from standard input and prints the screen after each.
using System;

Host.Start();
Console.Write(Host.Screen());
for (string line; (line = Console.ReadLine()) != null;)
{
    Host.Do(line);
    Console.Write(Host.Screen());
}
