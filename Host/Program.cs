// The start: a short host doing Unity's part (filled by the start issue).
public static class Program
{
    public static int Main(string[] args)
    {
        return 0;
    }
}
