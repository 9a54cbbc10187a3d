// Stand-in for Xamarin.Essentials' Launcher: the served package's netstandard build throws for it.
// Opening an address hands it to the device's browser; here the address is recorded and printed.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Launcher
    {
        public static List<Uri> OpenedAddresses { get; } = new List<Uri>();

        public static Task OpenAsync(Uri uri)
        {
            OpenedAddresses.Add(uri);
            Console.WriteLine($"Browser: {uri}");
            return Task.CompletedTask;
        }
    }
}
