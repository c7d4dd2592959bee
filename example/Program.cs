// The start: plays the level from typed commands, one a line, and prints the state after each.
var level = new Level();
Console.WriteLine(level.Status());
for (string line; (line = Console.ReadLine()) != null;)
{
    Console.WriteLine(level.Run(line));
}
