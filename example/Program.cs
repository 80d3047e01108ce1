// Uses LibRoz as a caller would:
//   rank <server> <job> [baby]     the first ten rows of a ranking
//   refine <type> <ore> <target>   the chance to reach the target from +0, and the average attempts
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
else if (args.Length >= 4 && args[0] == "refine")
{
    var type = Enum.Parse<EquipType>(args[1]);
    var target = uint.Parse(args[3]);
    var reagents = Enumerable.Repeat(Enum.Parse<RefineReagent>(args[2]), (int)target).ToArray();
    Console.WriteLine($"{type} +0 -> +{target} with {reagents[0]} ore");
    Console.WriteLine($"chance without a limit: {Refine.GetTargetProbability(type, target, 0, reagents)[0]:P2}");
    Console.WriteLine($"average attempts: {Refine.GetTargetAverage(type, 0, target, reagents).Item1:F2}");
}
else
{
    Console.Error.WriteLine("usage: rank <server> <job> [baby] | refine <type> <ore> <target>");
    return 1;
}
return 0;
