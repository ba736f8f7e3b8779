/*
 * Starts the player and hands it standard input a line at a time until input ends or a command
 * quits. It then quits if the player is still running.
 */
using System;

/// <summary>
/// 起動：scnCommonを読み込み、入力された各行をタップとして渡す
/// </summary>
public static class Program
{
    public static void Main()
    {
        var player = new Player(Console.Out);
        player.Start();

        string line;
        while (player.Running && (line = Console.ReadLine()) != null)
        {
            player.Tap(line);
        }

        if (player.Running)
        {
            player.Quit();
        }
    }
}
