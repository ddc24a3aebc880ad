// Plays the scene one frame per line of standard input and prints what changed, as "frame name: value".
using System;

Scene scene = new Scene();
string line;
while ((line = Console.ReadLine()) != null)
{
    try
    {
        scene.Play(line).ForEach(Console.WriteLine);
    }
    catch (FormatException e)
    {
        Console.Error.WriteLine(e.Message);
    }
}
