// The start: does the phone platform head's part on the headless platform stand-in. It prints
// each page shown, each alert or action sheet (answered from a line of standard input: y or n for
// an alert, a button's text for an action sheet) and what the device stand-ins receive, and ends
// when standard input ends. The content server's address is the first argument.
using System;
using System.Collections.Concurrent;
using System.Threading;
using MarketingMobileApp;
using MarketingMobileApp.Resources;
using Platform;
using Xamarin.Forms.Internals;

var phone = new HeadlessPhone(Console.WriteLine);
if (args.Length > 0)
{
    Settings.ContentServerAddress = args[0];
}

var lines = new BlockingCollection<string>();
new Thread(() =>
{
    string line;
    while ((line = Console.ReadLine()) != null)
    {
        lines.Add(line);
    }
    lines.CompleteAdding();
}) { IsBackground = true }.Start();

var app = new App();
app.SendStart();
while (!lines.IsCompleted || phone.Pending != null)
{
    phone.RunUntil(() => phone.Pending != null || lines.IsCompleted, TimeSpan.FromMilliseconds(200));
    if (phone.Pending != null && lines.TryTake(out var answer, 200))
    {
        phone.Answer(phone.Pending is AlertArguments ? (object)answer.StartsWith("y", StringComparison.OrdinalIgnoreCase) : answer);
    }
    else if (phone.Pending != null && lines.IsCompleted)
    {
        break;
    }
}
phone.RunUntilIdle();
