using System;

/// <summary>
/// The start: opens the game on its menu and plays typed commands until quit, Escape or the end of input.
/// </summary>
public static class Program
{
    public static void Main()
    {
        GameScene scene = new GameScene();
        string line;
        while ((line = Console.ReadLine()) != null && scene.Run(line))
        {
        }
    }
}
