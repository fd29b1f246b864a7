using System;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class ZScratch
{
	ITestOutputHelper o; public ZScratch(ITestOutputHelper o){this.o=o;}
	[Fact]
	public void A() { Game.Match(1); }
	[Fact]
	public void Explore()
	{
		var sw = System.Diagnostics.Stopwatch.StartNew();
		ScriptShare s = Game.Match(0);
		o.WriteLine("match ms " + sw.ElapsedMilliseconds + " t=" + Time.time);
		foreach (Transform p in GameObject.Find("spawnPlayer").transform)
			o.WriteLine(p.name + " " + p.position + " ia=" + p.GetComponent<PlayerAction>().isIa + " act=" + p.gameObject.activeSelf);
		sw.Restart();
		UnityHost.Run(3);
		o.WriteLine("3s ms " + sw.ElapsedMilliseconds);
		sw.Restart();
		ScriptShare s1 = Game.Match(1);
		o.WriteLine("match1 ms " + sw.ElapsedMilliseconds + " t=" + Time.time);
		sw.Restart();
		UnityHost.Run(3);
		o.WriteLine("3s ms " + sw.ElapsedMilliseconds);
		o.WriteLine("errors " + string.Join("|", UnityHost.Errors));
	}
}
