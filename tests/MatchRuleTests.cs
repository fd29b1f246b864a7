/*
 * Checks damage, items, hazards and the computer players' choices in arena (1) and battle (0)
 * matches. Each test clears or places players and objects with the Play helpers, steps frames or
 * calls Play.Decide, then reads health, carried bottles, item slots, shields, stats and target
 * fields. Outcomes hang on exact distances and times, so the positions and durations set in each
 * test are part of what it checks.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Damage, items, hazards and computer players.
public class MatchRuleTests
{
	/// <summary>
	/// A 30-point hit: with no shield, health drops to 70 and one of the two carried bottles goes;
	/// with a shield, health stays 100 and both bottles stay. In both cases the shield count ends
	/// at 0, and nbrDamageGet records 30 or 0.
	/// </summary>
	[Theory]
	[InlineData(0, 70, 1)] // no shield: health and a bottle go
	[InlineData(1, 100, 2)] // the shield takes the hit
	public void HitTakesAShieldElseHealthAndBottles(int shields, int health, int bottles)
	{
		ScriptShare s = Play.Start(1);
		PlayerAction me = s.Me();
		Play.Only();
		Play.Carry(me, 2);
		if (shields > 0)
			me.photonView.RPC("shareShield", PhotonTargets.All);
		me.photonView.RPC("takeDamage", PhotonTargets.All, 30, 1, -1);
		UnityHost.Step();
		Assert.Equal(health, me.health);
		Assert.Equal(bottles, me.nbrEat);
		Assert.Equal(0, me.nbrShield);
		Assert.Equal(100 - health, s.stat.nbrDamageGet);
	}

	[Fact]
	public void ArenaDeathScoresTheKillerAndRespawnsAfterTheCountdown()
	{
		ScriptShare s = Play.Start(1);
		PlayerAction me = s.Me();
		PlayerAction rival = Play.Only(me.transform.position + new Vector3(20, 0, 0))[0];
		Play.Hit(me, 100, rival.photonView.viewID);
		UnityHost.Step();
		Assert.False(me.gameObject.activeSelf);
		// The respawn countdown starts at "3", and the player is back by 3.1 s with full health
		// and 3 lives.
		Assert.Equal("3", Play.Text("dead/startinTime"));
		Assert.Equal(1, rival.score);
		Assert.Equal(1, s.stat.nbrDeath);
		Play.Run(3.1f);
		Assert.True(me.gameObject.activeSelf);
		Assert.False(Play.UI("dead").gameObject.activeSelf);
		Assert.Equal(100, me.health);
		Assert.Equal(3, me.nbrLife);
	}

	[Fact]
	public void KilledComputerPlayerComesBack()
	{
		ScriptShare s = Play.Start(1);
		PlayerAction ia = Play.Ias()[0];
		Play.Hit(ia, 100, s.Me().photonView.viewID);
		Assert.False(ia.gameObject.activeSelf);
		Assert.Equal(1, s.stat.nbrKill);
		Play.Run(3.1f);
		Assert.True(ia.gameObject.activeSelf);
		Assert.Equal(100, ia.health);
	}

	[Fact]
	public void PotionGoesToASlotAndItsButtonHeals()
	{
		ScriptShare s = Play.Start(1);
		PlayerAction me = s.Me();
		// Health drops to 40 first, so drinking the potion must bring it back to 100.
		Play.Hit(me, 60);
		Item potion = Play.Drop(1, me.transform.position);
		UnityHost.Step();
		Image slot = Play.Slot(1).GetComponent<Image>();
		Assert.Equal(1, me.item[0]);
		Assert.True(slot.enabled);
		Assert.Equal(potion.iconeItem[0], slot.sprite);
		Assert.Equal("Pick Up : Potion", Play.LastText().Text);
		Assert.Contains(me.itemPickUpSound, me.source.played);
		Play.Slot(1).onClick.Invoke();
		Assert.Equal(100, me.health);
		Assert.Equal(0, me.item[0]);
		Assert.False(slot.enabled);
	}

	[Fact]
	public void FullInventoryWarnsInRedAndLeavesTheItem()
	{
		ScriptShare s = Play.Start(1);
		PlayerAction me = s.Me();
		// Every one of the three slots is taken, so the dropped potion can't be picked up.
		me.item = new[] { 2, 2, 2 };
		Item potion = Play.Drop(1, me.transform.position);
		UnityHost.Step();
		Assert.Equal("Inventory is FULL !", Play.LastText().Text);
		Assert.Equal(Color.red, Play.LastText().Color);
		Assert.True(potion.gameObject.activeSelf);
	}

	/// <summary>
	/// Starting at the max of 3, the count stays 3, yet the item is still destroyed and leaves the
	/// slots empty.
	/// </summary>
	[Theory]
	[InlineData(0, 1)]
	[InlineData(3, 3)] // at nbrShieldMax: used up all the same
	public void ShieldItemAddsAShieldUpToTheMax(int had, int has)
	{
		ScriptShare s = Play.Start(1);
		PlayerAction me = s.Me();
		me.nbrShield = had;
		Item shield = Play.Drop(3, me.transform.position);
		UnityHost.Step();
		Assert.Equal(has, me.nbrShield);
		Assert.False(shield);
		Assert.Equal(new[] { 0, 0, 0 }, me.item);
	}

	[Fact]
	public void FlamethrowerBurnsSevenSecondsThenGoesOff()
	{
		ScriptShare s = Play.Start(1);
		PlayerAction me = s.Me();
		Play.Only();
		Play.Drop(2, me.transform.position);
		UnityHost.Step();
		Play.Slot(1).onClick.Invoke();
		Transform flame = me.transform.Find("mesh/lanceflamme");
		Assert.True(me.haveLanceflamme && flame.gameObject.activeSelf);
		Assert.Equal(1, s.stat.nbrFlamethrowerUse);
		// Still burning at 6.8 s and off by 7.2 s, which brackets the seven seconds.
		Play.Run(6.8f);
		Assert.True(me.haveLanceflamme);
		Play.Run(0.4f);
		Assert.False(me.haveLanceflamme || flame.gameObject.activeSelf);
		Assert.Equal(0, me.item[0]);
	}

	[Fact]
	public void BombIsDroppedBehindThePlayer()
	{
		ScriptShare s = Play.Start(1);
		PlayerAction me = s.Me();
		// The player moves right through the pickup frame and stops before using the bomb, so the
		// bomb lands 1.3 to 1.8 units to the left, on the same y.
		Input.SetAxis("Horizontal", 1);
		Play.Drop(4, me.transform.position);
		UnityHost.Step();
		Input.SetAxis("Horizontal", 0);
		Play.Slot(1).onClick.Invoke();
		Vector3 d = GameObject.FindGameObjectsWithTag("bomb").Single().transform.position - me.transform.position;
		Assert.InRange(-d.x, 1.3f, 1.8f);
		Assert.Equal(0, d.y, 3);
		Assert.Equal(1, s.stat.nbrBombUse);
	}

	/// <summary>
	/// Damage starts at 180 and falls 75 for each unit past 0.3, reaching 0 at 0.3 + 180 / 75 =
	/// 2.7. At 2: 180 - 1.7 * 75 = 52.5, and 100 - 52.5 = 47.5 is asserted as 48.
	/// </summary>
	[Theory]
	[InlineData(0.3f, 0)] // full: 180
	[InlineData(2f, 48)] // partial: 180 - 1.7 * 75
	[InlineData(3f, 100)] // touched, but past 2.7: none
	public void ExplosionDamageFallsWithDistance(float distance, int health)
	{
		ScriptShare s = Play.Start(1);
		PlayerAction me = s.Me();
		Object.Instantiate(s.explosion, me.transform.position + new Vector3(distance, 0, 0), Quaternion.identity);
		UnityHost.Step();
		Assert.Equal(health, me.health);
	}

	[Fact]
	public void BombExplodesOnTouchingAPlayer()
	{
		ScriptShare s = Play.Start(1);
		PlayerAction me = s.Me();
		GameObject bomb = PhotonNetwork.Instantiate("bomb", me.transform.position + new Vector3(0.7f, 0, 0), Quaternion.identity, 0);
		UnityHost.Step();
		// After one frame the bomb is only inactive; after a second frame it is destroyed.
		Assert.False(bomb.activeSelf);
		UnityHost.Step();
		Assert.False(bomb);
		Assert.True(me.health < 100);
	}

	[Fact]
	public void BombHuntsAVisiblePlayerOnly()
	{
		ScriptShare s = Play.Start(1);
		PlayerAction me = s.Me();
		Play.Only();
		BombItem bomb = PhotonNetwork.Instantiate("bomb", me.transform.position + new Vector3(4, 0, 0), Quaternion.identity, 0).GetComponent<BombItem>();
		// targetBomb is private, so it is read by reflection.
		System.Reflection.FieldInfo target = typeof(BombItem).GetField("targetBomb", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
		UnityHost.Run(1.05f);
		Assert.Equal((Vector2)me.transform.position, (Vector2)target.GetValue(bomb));
		// A wall between the player and the bomb must make the bomb stop targeting the player's
		// position.
		GameObject.Find("wall1").transform.position = me.transform.position + new Vector3(2, 0, 0);
		UnityHost.Run(1f);
		Assert.NotEqual((Vector2)me.transform.position, (Vector2)target.GetValue(bomb));
	}

	[Fact]
	public void FlamesBurnARivalInFront()
	{
		ScriptShare s = Play.Start(1);
		PlayerAction me = s.Me();
		PlayerAction rival = Play.Only(me.transform.position + new Vector3(2, 0, 0))[0];
		me.activeLanceFlamme(false);
		UnityHost.Run(0.5f);
		Assert.InRange(rival.health, 1, 95);
		Assert.Equal(100, me.health);
	}

	[Fact]
	public void CactusHurtsOnContact()
	{
		ScriptShare s = Play.Start(1);
		PlayerAction me = s.Me();
		// Half a unit from the cactus, so the player touches it at once; 0.04 s costs 4 health.
		me.transform.position = GameObject.Find("cactus").transform.position + new Vector3(0.5f, 0, 0);
		UnityHost.Run(0.04f);
		Assert.Equal(96, me.health);
		Assert.Contains(me.cactusSound, me.source.played);
	}

	[Fact]
	public void WallRemovesAThrownBottle()
	{
		ScriptShare s = Play.Start(1);
		PlayerAction me = s.Me();
		me.transform.position = new Vector3(-11, 5, 0);
		Play.Carry(me, 1);
		Eat b = me.transform.Find("EatBullets").GetComponentInChildren<Eat>();
		me.buttonShoot.onClick.Invoke();
		UnityHost.Run(0.3f);
		Assert.False(b);
		// Carrying limitEat bottles again leaves exactly limitEat, so the thrown bottle is not
		// counted.
		Play.Carry(me, me.limitEat);
		Assert.Equal(me.limitEat, me.nbrEat);
	}

	/// <summary>
	/// Columns: bottles carried, the rival's distance along x, whether the player is hunted, and
	/// the bottles left. A bottle is always put 5 units below. In the last row, a full load with no
	/// rival near throws one bottle, so 10 drops to 9.
	/// </summary>
	[Theory]
	[InlineData(0, 3, false, 0)] // nothing carried: forage
	[InlineData(1, 3, false, 1)] // one: forage, rival or not
	[InlineData(2, 3, true, 2)] // from two: hunt a rival near
	[InlineData(2, 20, false, 2)] // none near: forage
	[InlineData(10, 3, true, 10)] // at limitEat: hunt
	[InlineData(10, 20, false, 9)] // at limitEat, none near: shoot and forage
	public void IaForagesOrHunts(int bottles, float rival, bool hunts, int left)
	{
		ScriptShare s = Play.Start(1);
		s.playerTr.position = new Vector3(-20, 20, 0);
		PlayerAction ia = Play.Only(new Vector3(-20 + rival, 20, 0))[0];
		Play.Carry(ia, bottles);
		Play.Bottles().First().transform.position = ia.transform.position + new Vector3(0, -5, 0);
		Play.Decide(ia);
		Ia brain = ia.GetComponent<Ia>();
		Assert.Equal(hunts ? s.playerTr : null, brain.ennemytarget);
		Assert.Equal(!hunts, brain.eatTarget != null);
		Assert.Equal(left, ia.nbrEat);
	}

	[Fact]
	public void IaStuckOnARivalShootsTwiceAndDropsIt()
	{
		ScriptShare s = Play.Start(1);
		s.playerTr.position = new Vector3(-20, 20, 0);
		// The rival is 1.5 units away; the second decision comes without any movement, so it
		// counts as stuck.
		PlayerAction ia = Play.Only(new Vector3(-18.5f, 20, 0))[0];
		Play.Carry(ia, 5);
		Play.Decide(ia);
		Assert.Equal(s.playerTr, ia.GetComponent<Ia>().ennemytarget);
		Play.Decide(ia);
		Assert.Null(ia.GetComponent<Ia>().ennemytarget);
		// From 5 bottles two shots leave 3, and the target is dropped.
		Assert.Equal(3, ia.nbrEat);
	}

	[Fact]
	public void IaStuckOnABottleTurnsToAnother()
	{
		Play.Start(1);
		PlayerAction ia = Play.Only(new Vector3(-20, 20, 0))[0];
		Eat stuckOn = Play.Bottles().First();
		// The first bottle is half a unit below and the second 3 units above, so the first is
		// chosen first and the second after being stuck.
		stuckOn.transform.position = ia.transform.position + new Vector3(0, -0.5f, 0);
		Play.Bottles().Skip(1).First().transform.position = ia.transform.position + new Vector3(0, 3, 0);
		Play.Decide(ia);
		Assert.Equal(stuckOn.transform, ia.GetComponent<Ia>().eatTarget);
		Play.Decide(ia); // not moved since the last decision
		Assert.NotNull(ia.GetComponent<Ia>().eatTarget);
		Assert.NotSame(stuckOn.transform, ia.GetComponent<Ia>().eatTarget);
	}

	[Fact]
	public void IaDrinksAPotionWhenHurtAndDropsItsBomb()
	{
		Play.Start(1);
		PlayerAction ia = Play.Only(new Vector3(-20, 20, 0))[0];
		Play.Hit(ia, 50);
		Play.Drop(1, ia.transform.position);
		Play.Drop(1, ia.transform.position);
		Play.Drop(4, ia.transform.position);
		UnityHost.Step();
		Assert.Equal(new[] { 1, 1, 4 }, ia.item);
		Play.Decide(ia);
		Assert.Equal(100, ia.health);
		// Items {1, 1, 4} become {1, 0, 0}: the potion in slot 2 is drunk, slot 3's bomb is
		// dropped, and the bomb count goes to exactly one.
		Assert.Equal(new[] { 1, 0, 0 }, ia.item); // the second potion drunk, the first kept
		Assert.Single(GameObject.FindGameObjectsWithTag("bomb"));
	}

	[Fact]
	public void SimpleIaHeadsForTheNearestBottle()
	{
		Play.Start(1);
		PlayerAction bot = Play.Only(new Vector3(-40, 40, 0))[0];
		// A child named "head" is added before the component.
		new GameObject("head").transform.SetParent(bot.transform, false);
		Eat near = Play.Bottles().First();
		near.transform.position = new Vector3(-38, 40, 0);
		SimpleIa ia = bot.gameObject.AddComponent<SimpleIa>();
		UnityHost.Step(0.01f); // a short first frame
		UnityHost.Run(0.5f, 0.05f);
		Assert.Equal(near.transform, ia.target);
		// From -40, x = -39.4 is 0.6 units moved, which at 1.5 a second is 0.4 s of motion within
		// the 0.51 s run.
		Assert.Equal(-39.4f, bot.transform.position.x, 1); // 1.5 a second, whatever the first frame
		Assert.Empty(UnityHost.Errors);
	}
}
