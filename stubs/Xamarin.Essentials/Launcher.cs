// Stand-in for Xamarin.Essentials' Launcher, whose served package throws off a phone: it stands in
// for the app that takes a link by writing "open <uri>" on standard output.
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Launcher
    {
        public static Task OpenAsync(Uri uri)
        {
            Console.WriteLine($"open {uri}");
            return Task.CompletedTask;
        }
    }
}
