public static class Program
{
    public static void Main()
    {
        ArenaScene.Build();
        Headless.Host.Run(1f);
        System.Console.WriteLine("ok");
    }
}
