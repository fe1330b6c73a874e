// Plays the phone: the API level (28 when absent) and the packages to install come as arguments,
// then each line typed is a command for the device (tap <id>, tab <n>, swipe <n>, back, answer <button>).
using System;
using System.Linq;
using Android.Runtime;
using Force.Android;

Device.ApiLevel = args.Length > 0 ? int.Parse(args[0]) : 28;
foreach (var package in args.Skip(1))
    Device.InstallApp(package);
Device.Launch(typeof(MainActivity).Assembly);
Console.WriteLine(Device.Screen());
string line;
while (Device.Top != null && (line = Console.ReadLine()) != null)
{
    try
    {
        Device.Input(line);
    }
    catch (Exception e)
    {
        Console.WriteLine(e.Message);
    }
    Console.WriteLine(Device.Screen());
}
