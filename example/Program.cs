// The host: starts the game scene and takes typed input.
public static class Program
{
    public static void Main(string[] args)
    {
    }
}
