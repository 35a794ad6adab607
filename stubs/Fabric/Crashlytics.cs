// Stands in for Fabric Crashlytics for Unity (Fabric.Crashlytics.Crashlytics): the game reports
// handled faults with RecordCustomException; with no reporting service here they go to the console.
using System;

namespace Fabric.Crashlytics
{
    public static class Crashlytics
    {
        public static void RecordCustomException(string name, string reason, string stackTrace)
        {
            Console.Error.WriteLine("Crashlytics: " + name + ": " + reason + Environment.NewLine + stackTrace);
        }
    }
}
