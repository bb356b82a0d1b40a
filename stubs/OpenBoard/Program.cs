// Stand-in for the board program: it does nothing and runs until its process is ended.
using System.Threading;

namespace OpenBoard
{
    internal static class Program
    {
        private static void Main()
        {
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
