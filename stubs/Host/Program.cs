// Stand-in for Unity's player executable: loads the main scene and runs frames (commands come with the host console).
using UnityEngine;

public static class Program
{
    public static void Main(string[] args)
    {
        MainScene.Load();
        Engine.RunFrame();
    }
}
