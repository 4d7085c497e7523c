using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class MilDebug
{
    private readonly ITestOutputHelper o;
    public MilDebug(ITestOutputHelper o) { this.o = o; }

    [Fact]
    public void Dbg()
    {
        HostConsole host = new HostConsole(1);
        foreach (string line in File.ReadAllLines("/tmp/scratch/s3.txt")) host.Execute(line);
        foreach (Corps c in WorldController.Instance.CorpsList) o.WriteLine(c.GetPlace().transform.position + " owner " + WorldController.Instance.Nations.IndexOf(c.OwnedBy) + " div " + c.Divisions.Count + " org " + c.GetOrg() + " battles " + c.InBattles.Count);
        Province p = WorldController.Instance.Provinces.First(x => (x.transform.position - new Vector3(2f, 2.16f, 0)).magnitude < 0.01f);
        o.WriteLine("ctrl " + WorldController.Instance.Nations.IndexOf(p.ControlledBy) + " own " + WorldController.Instance.Nations.IndexOf(p.OwnedBy));
        foreach (var e in Engine.LoggedExceptions) o.WriteLine(e.ToString());
    }
}
