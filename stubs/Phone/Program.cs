// Starts the phone stand-in: each argument is a command run before the app starts, then one command a
// line from standard input. See README.md.
using System;
using WebWrapper.Phone;

var phone = new Phone(Console.Out);
phone.Start(args);
string line;
while ((line = Console.ReadLine()) != null)
{
    phone.Run(line);
}
