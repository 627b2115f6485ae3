// Stand-in for the product's installer front end (ScaleBootstrapper.exe, and ScaleBootstrapper.bin into which the
// wizard writes its CAB as a resource), which is not in this repository. Run, it says so and exits 0.
using System;

namespace ScaleBootstrapper
{
    internal static class Program
    {
        private static int Main()
        {
            Console.WriteLine("ScaleBootstrapper stand-in: the product's installer front end is not in this repository.");
            return 0;
        }
    }
}
