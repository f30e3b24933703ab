// Stand-in for the Unity player executable (absent here): loads the "scene" (a GameObject holding the start class GameManager) and runs the player loop until Application.Quit.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

internal static class Program
{
    private static int Main()
    {
        Console.CancelKeyPress += (sender, e) =>
        {
            e.Cancel = true;
            Application.Quit();
        };
        // Unity loads the first build scene; here only GameManager is created.
        Type start = FindStartClass();
        if (start == null)
        {
            Debug.LogError("No start class: GameManager was not found in Assembly-CSharp.");
            Application.Quit();
        }
        else
        {
            new GameObject("GameManager").AddComponent(start);
        }
        PlayerLoop.Run();
        Console.Out.Flush();
        Environment.Exit(0);
        return 0;
    }

    private static Type FindStartClass()
    {
        Assembly game = Assembly.Load("Assembly-CSharp");
        Type[] types;
        try
        {
            types = game.GetTypes();
        }
        catch (ReflectionTypeLoadException e)
        {
            types = e.Types.Where(t => t != null).ToArray();
        }
        return types.FirstOrDefault(t => t.Name == "GameManager" && typeof(Component).IsAssignableFrom(t));
    }
}
