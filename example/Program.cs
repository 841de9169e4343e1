// The start: plays Unity's part for the game in src/ (see README).
namespace Example
{
    public static class Program
    {
        public static void Main(string[] args)
        {
        }
    }
}
