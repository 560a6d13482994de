// Stand-in for the phone's screen and touch input: one touch a line from standard input, the screen after each.
using System;
using DeviceHost;

var phone = new Phone();
Console.WriteLine(phone.Screen());
string line;
while (phone.Running && (line = Console.ReadLine()) != null)
{
    if (Console.IsInputRedirected)
        Console.WriteLine($"> {line}");
    var output = phone.Do(line);
    if (phone.Running)
        Console.WriteLine(output);
}
