// Uses LibRoz as a caller would:
//   rank <server> <job> [baby]    the first ten rows of a ranking
using System;
using System.Linq;
using LibRoz;

if (args.Length >= 3 && args[0] == "rank")
{
    var server = Enum.Parse<Server>(args[1]);
    var job = Enum.Parse<Job>(args[2]);
    var baby = args.Length > 3 && args[3] == "baby";
    var order = 0;
    foreach (var item in new Rank(server, job, baby).Take(10))
    {
        Console.WriteLine($"{++order,2} {item.Name,-12} {item.Job,-14} Base {item.BLv,2} Job {item.JLv,2}");
    }
}
else
{
    Console.Error.WriteLine("usage: rank <server> <job> [baby]");
    return 1;
}
return 0;
