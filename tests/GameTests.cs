// One test for each of the game's jobs, then the rules they rest on; scenes come from the start program.
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Every test shares the stub's static scene, clock, keys and console and the PlayerPrefs file, so
/// parallel runs are turned off above.
/// </summary>
public class GameTests
{
	/// <summary>
	/// Collects everything printed, such as sounds, analytics events and opened links, for the
	/// asserts that read it.
	/// </summary>
	StringWriter output = new StringWriter();
	static MenuManager menu => Object.FindObjectOfType<MenuManager>();
	/// <summary>
	/// Looked up anew on each use because a scene load replaces the objects. With no Player in the
	/// scene, as in the menu before SpawnCar, it throws.
	/// </summary>
	static Transform car => GameObject.FindGameObjectWithTag("Player").transform;
	static PlayerCarController pcc => car.GetComponent<PlayerCarController>();
	static int Money => PlayerPrefs.GetInt("money");
	/// <summary>
	/// Find skips inactive objects, so false means hidden or gone.
	/// </summary>
	static bool Shown(string name) => GameObject.Find(name) != null;
	static string Text(string name) => GameObject.Find(name).GetComponent<Text>().text;

	// Starts the program on an empty save holding the given money and keys
	void Start(int money = 0, params string[] saved)
	{
		Console.SetOut(output);
		// DeleteAll empties both the dictionary and the save file, so no earlier test's keys are
		// left. Each listed key is then saved as 1.
		PlayerPrefs.DeleteAll();
		PlayerPrefs.SetInt("money", money);
		foreach (string key in saved)
			PlayerPrefs.SetInt(key, 1);
		// Program.Start reloads scene 0, which drops the objects of an earlier test.
		Program.Start();
	}

	void Play(int map, int mode = 0)
	{
		Start(0, "BoughtMap" + map);
		Program.Run("GameMode " + mode);
		// SetMap loads the game scene at the end of its frame, and Run's extra frame starts the
		// new scripts, so the car and blocks exist on return.
		Program.Run("SetMap " + map);
	}

	[Fact]
	public void MenuStartFillsTheSaveAndRefreshesTexts()
	{
		// Set away from 1 beforehand to show that the menu's start puts it back.
		Time.timeScale = 0.5f;
		Start(0, "BoughtMap2", "currCar");
		Assert.Equal(1, Time.timeScale);
		Assert.Equal(0, PlayerPrefs.GetInt("currCar"));
		Assert.Equal(menu.car[3].GetComponent<PlayerCarController>().maxSpeed, PlayerPrefs.GetInt("MaxSpeedCar3"));
		Assert.Equal(menu.car[3].GetComponent<PlayerCarController>().prestige, PlayerPrefs.GetInt("PrestigeCar3"));
		Assert.True(PlayerPrefs.HasKey("GraidCountHandling9"));
		Assert.Equal(new[] { 1, 1, 0 }, new[] { "BoughtCar0", "BoughtMap0", "BoughtCar1" }.Select(PlayerPrefs.GetInt));
		// With map 2 saved as bought, only its locker is hidden, and arrowLeft is hidden on the
		// first car.
		Assert.True(Shown("lockers1") && !Shown("lockers2") && !Shown("arrowLeft"));
		PlayerPrefs.SetInt("money", 700);
		Program.Run("wait 30");
		Assert.Equal("700", Text("Text_money"));
		Assert.Equal("40", Text("_speed"));
	}

	[Fact]
	public void GarageTurnsTheCarAndCylinderThenRemovesThem()
	{
		Start();
		Program.Run("SpawnCar");
		Program.Run("wait 10");
		Assert.False(pcc.enabled);
		// Time.time is never reset between tests, so matching it shows the angle follows total
		// game time at 30 degrees a second rather than counting from SpawnCar.
		Assert.Equal(Time.time * 30, car.rotation.y, 3);
		Assert.Equal(Time.time * 30, GameObject.Find("Cylinder").transform.rotation.y, 3);
		Program.Run("DestroyCar");
		Assert.Null(GameObject.FindGameObjectWithTag("Player"));
		Assert.False(Shown("Cylinder"));
	}

	[Fact]
	public void BrowsingShowsLocksStatsAndArrows()
	{
		Start(0, "BoughtCar2");
		Program.Run("SpawnCar");
		Program.Run("Next");
		Assert.True(Shown("LockPanel") && Shown("arrowLeft") && !Shown("btn_next") && !Shown("GradePanel"));
		// car1 costs 1000, and its top speed is 40 + 10 × 1 = 50 from Program.Car.
		Assert.Equal("1000", Text("CarCost"));
		Assert.Equal("50", Text("_speed"));
		Program.Run("Next");
		Assert.False(Shown("LockPanel"));
		// Moving onto an owned car, here car2 from the saved BoughtCar2, saves it as the current
		// car.
		Assert.Equal(2, PlayerPrefs.GetInt("currCar"));
		for (int i = 0; i < 8; i++)
			Program.Run("Next");
		Assert.False(Shown("arrowRight"));
		// Ten presses from car0 would pass the last car, so browsing stops at car9 and hides the
		// right arrow. Nine Prev presses then reach car0.
		Assert.Equal("car9", car.gameObject.name);
		for (int i = 0; i < 9; i++)
			Program.Run("Prev");
		Assert.True(Shown("arrowRight") && !Shown("arrowLeft"));
	}

	[Fact]
	public void BuyingACarPaysAndOwnsIt()
	{
		Start(1500);
		Program.Run("SpawnCar");
		Program.Run("Next");
		Program.Run("BuyACar");
		// 1500 less the 1000 that car1 costs.
		Assert.Equal(500, Money);
		Assert.Equal(1, PlayerPrefs.GetInt("BoughtCar1"));
		Assert.Equal(1, PlayerPrefs.GetInt("currCar"));
		Assert.False(Shown("LockPanel"));
	}

	[Fact]
	public void BuyingWithTooLittleMoneyChangesNothing()
	{
		Start(999);
		Program.Run("SpawnCar");
		Program.Run("Next");
		Program.Run("BuyACar");
		Program.Run("BuyAMap 1");
		Assert.Equal(999, Money);
		Assert.Equal(0, PlayerPrefs.GetInt("BoughtCar1") + PlayerPrefs.GetInt("BoughtMap1"));
		Assert.True(Shown("LockPanel") && Shown("buyBtn1"));
	}

	[Fact]
	public void UpgradesPayRaiseTheStatAndShowTheNewCost()
	{
		Start(10000);
		Program.Run("click btn_UpGrade");
		Assert.True(Shown("GradePanel"));
		Program.Run("click btn_UpGrade");
		Assert.False(Shown("GradePanel"));
		Program.Run("SpeedUpGrade");
		Assert.Equal(45, PlayerPrefs.GetInt("MaxSpeedCar0"));
		Assert.Equal("450", Text("Text_speed"));
		Program.Run("AccelerationUpGrade");
		Program.Run("HandlingUpGrade");
		Program.Run("PrestigeUpGrade");
		// The four upgrades together cost 400 + 300 + 1000 + 100 = 1800, leaving 8200.
		Assert.Equal(10000 - 400 - 300 - 1000 - 100, Money);
		Assert.Equal("8200", Text("Text_money"));
		Assert.Equal("400", Text("Text_acceleration"));
		Assert.Equal("1100", Text("Text_maneuver"));
		Assert.Equal("200", Text("Text_prestige"));
	}

	[Fact]
	public void AnUpgradeNeedsMoreMoneyThanItsCostAndStopsAfterTheFifth()
	{
		Start(100);
		// 100 is the prestige upgrade's cost in the sum above, so holding exactly that much is
		// refused.
		Program.Run("PrestigeUpGrade");
		Assert.Equal(100, Money);
		PlayerPrefs.SetInt("money", 100000);
		for (int i = 0; i < 6; i++)
			Program.Run("PrestigeUpGrade");
		// Prestige starts at 1 for car0, so the six tries make five upgrades and end at 6; the
		// sixth try is refused.
		Assert.Equal(6, PlayerPrefs.GetInt("PrestigeCar0"));
		Program.Run("wait 30");
		Assert.Equal("6(max)", Text("_prestige"));
	}

	[Fact]
	public void TheUpgradeButtonDoesNothingOnACarNotOwned()
	{
		Start();
		Program.Run("SpawnCar");
		Program.Run("Next");
		Program.Run("click btn_UpGrade");
		Assert.False(Shown("GradePanel"));
	}

	[Fact]
	public void BuyingAMapPaysAndItsLockerGoesAtTheNextStart()
	{
		Start(25000);
		Program.Run("BuyAMap 2");
		// 25000 less 20000 for map 2.
		Assert.Equal(5000, Money);
		Assert.Equal(1, PlayerPrefs.GetInt("BoughtMap2"));
		Assert.False(Shown("buyBtn2"));
		Assert.True(Shown("lockers2"));
		// Restarting the menu keeps the save, and only then is the bought map's locker gone.
		Program.Start();
		Assert.False(Shown("lockers2") || Shown("buyBtn2"));
	}

	[Fact]
	public void GameModeIsSaved()
	{
		Start();
		Program.Run("GameMode 2");
		Assert.Equal(2, PlayerPrefs.GetInt("GameMode"));
	}

	[Fact]
	public void PlayOnAnOwnedMapShowsTheLoadingPanelAndLoadsTheGame()
	{
		Start(0, "BoughtMap3");
		// Called directly so the panel is checked before any frame runs. The load itself waits for
		// the end of the next frame.
		menu.SetMap(3);
		Assert.True(Shown("Panel"));
		Assert.Equal(3, PlayerPrefs.GetInt("currmap"));
		Assert.Contains("analytics event: Tap Play Game", output.ToString());
		Program.Run("wait");
		Assert.Equal(1, Program.scene);
	}

	[Fact]
	public void PlayOnAMapNotOwnedStaysInTheMenu()
	{
		Start();
		Program.Run("SetMap 1");
		Assert.Equal(0, Program.scene);
		Assert.False(Shown("Panel"));
	}

	[Fact]
	public void LicenceButtonShowsAndHidesTheText()
	{
		Start();
		Program.Run("click muslicen");
		Assert.True(Shown("mustext"));
		Program.Run("click muslicen");
		Assert.False(Shown("mustext"));
	}

	[Fact]
	public void YoutubeButtonOpensTheChannel()
	{
		Start();
		Program.Run("Click_YoutubeButton");
		Assert.Contains("open: https://www.youtube.com/channel/", output.ToString());
	}

	[Fact]
	public void CloseEndsTheProgram()
	{
		Start();
		// Close quits before SpawnCar is read, so the car is never shown.
		Console.SetIn(new StringReader("Close\nSpawnCar\n"));
		Program.Main();
		Assert.DoesNotContain("shown car0", output.ToString());
	}

	[Fact]
	public void RunStartsWithTheSavedUpgradedCarOnFourJungleBlocks()
	{
		Start(0, "BoughtCar2");
		// These saved stats, not the prefab's, reach the car in the game scene.
		PlayerPrefs.SetInt("MaxSpeedCar2", 99);
		PlayerPrefs.SetInt("PrestigeCar2", 7);
		Program.Run("SpawnCar");
		Program.Run("Next");
		Program.Run("Next");
		Program.Run("SetMap 0");
		Assert.Equal("car2", car.gameObject.name);
		Assert.True(pcc.enabled);
		Assert.Equal(99, pcc.maxSpeed);
		Assert.Equal(7, pcc.prestige);
		Assert.Equal(new[] { "Jungle", "Jungle", "Jungle", "Jungle" }, GameObject.FindGameObjectsWithTag("road").Select(b => b.name));
	}

	[Theory]
	[InlineData(1, "Desert")]
	[InlineData(2, "Grass")]
	[InlineData(3, "Winter")]
	public void EachMapHasItsOwnBlocks(int map, string theme)
	{
		Play(map);
		Assert.All(GameObject.FindGameObjectsWithTag("road"), b => Assert.Equal(theme, b.name));
	}

	[Fact]
	public void EveryBlockDrivenAddsABlockAndAWaveOfBotsAhead()
	{
		Play(0);
		Program.Run("touch f 300");
		float z = car.position.z;
		// One block is added per 20 units driven, on top of the four at the start: at z 130 there
		// would be 4 + 6 = 10.
		Assert.Equal(4 + (int)(z / 20), GameObject.FindGameObjectsWithTag("road").Length);
		GameObject[] bots = GameObject.FindGameObjectsWithTag("botcar");
		Assert.NotEmpty(bots);
		// Every bot lies between z 120 and 200 past the car.
		Assert.All(bots, b => Assert.InRange(b.transform.position.z, 120, z + 200));
		// The last of several prefabs is chosen too
		MapGenerator map = Object.FindObjectOfType<MapGenerator>();
		// Each array now ends with the original prefab. More Jungle blocks and more botcar objects
		// after 40 spawns show that the last element gets picked, since a Desert copy counts as
		// road.
		map.block_Jungle = new[] { map.block_Desert[0], map.block_Jungle[0] };
		map.botsCar = new[] { map.block_Desert[0], map.botsCar[0] };
		int jungle = GameObject.FindGameObjectsWithTag("road").Count(b => b.name == "Jungle");
		for (int i = 0; i < 40; i++)
		{
			map.Spawn();
			map.CarSpawn();
		}
		Assert.True(GameObject.FindGameObjectsWithTag("road").Count(b => b.name == "Jungle") > jungle);
		Assert.True(GameObject.FindGameObjectsWithTag("botcar").Length > bots.Length);
	}

	[Theory]
	[InlineData(0, 0)]
	[InlineData(2, 180)]
	public void InTwoWayModeLeftLaneBotsFaceTheOtherWay(int mode, float left)
	{
		Play(0, mode);
		for (int i = 0; i < 30; i++)
			Object.FindObjectOfType<MapGenerator>().CarSpawn();
		GameObject[] bots = GameObject.FindGameObjectsWithTag("botcar");
		Assert.Contains(bots, b => b.transform.position.x < 0);
		// In mode 2 every bot left of centre is turned 180 degrees; in mode 0 none is turned.
		Assert.All(bots, b => Assert.Equal(b.transform.position.x < 0 ? left : 0, b.transform.rotation.y));
	}

	[Fact]
	public void DrivingSpeedsUpBrakesSteersAndSpinsTheWheels()
	{
		Play(0);
		Program.Run("hold W 60");
		// 60 frames are 1.2 s of game time.
		Assert.InRange(pcc.speed, 20, 40);
		Assert.True(pcc.wheel[0].rotation.x > 0);
		Program.Run("touch fr 30");
		// Gas with steering for 30 more frames reaches car0's top speed of 40.
		Assert.Equal(40, pcc.speed, 0);
		float speed = pcc.speed, x = car.position.x;
		Assert.True(x > 0);
		Program.Run("touch s 10");
		Assert.True(pcc.speed < speed);
		Program.Run("hold A 10");
		Assert.True(car.position.x < x);
	}

	[Fact]
	public void TheCarStaysOnTheRoad()
	{
		Play(0);
		Program.Run("hold D 100");
		// x ends within 0.2 of 7.5 here, and within 0.2 of -7.5 below.
		Assert.InRange(car.position.x, 7.3f, 7.5f + 0.2f);
		Program.Run("touch l 200");
		Assert.InRange(car.position.x, -7.5f - 0.2f, -7.3f);
	}

	[Fact]
	public void TheEngineSoundIsNotRestartedWhileItPlays()
	{
		Play(0);
		Program.Run("hold W 60");
		Program.Run("touch f 60");
		// 120 frames are 2.4 s, so the 2 s engine clip starts twice rather than once a frame.
		Assert.Equal(2, output.ToString().Split("sound: engine").Length - 1);
	}

	[Fact]
	public void ACrashAboveHalfSpeedStopsTheCarAndPaysTheRun()
	{
		Start();
		PlayerPrefs.SetInt("PrestigeCar0", 3);
		Program.Run("SetMap 0");
		Program.Run("touch f 100");
		// A bot placed 5 ahead, outside the 4 reach in z, is met within the next frames at speed.
		Object.Instantiate(Object.FindObjectOfType<MapGenerator>().botsCar[0], car.position + Vector3.forward * 5, Quaternion.Euler(0, 0, 0));
		Program.Run("touch f 10");
		float z = car.position.z;
		Assert.Contains("sound: crash", output.ToString());
		// Pay is the whole units driven from the start at z 0, times prestige 3.
		Assert.Equal((int)z * 3, Money);
		Program.Run("touch f 50");
		// The car stays where it crashed while the camera runs on past it.
		Assert.Equal(z, car.position.z);
		Assert.True(Object.FindObjectOfType<CameraController>().transform.position.z > z);
	}

	[Fact]
	public void AContactBelowHalfSpeedIsNoCrash()
	{
		Play(0);
		Object.Instantiate(Object.FindObjectOfType<MapGenerator>().botsCar[0], car.position + Vector3.forward * 3, Quaternion.Euler(0, 0, 0));
		Program.Run("wait 10");
		Assert.DoesNotContain("sound: crash", output.ToString());
		Assert.Equal(0, Money);
		// A contact at low speed neither pays nor stops the car.
		Assert.True(car.position.z > 1);
	}

	[Fact]
	public void CameraFollowsFromBehind()
	{
		Play(0);
		Program.Run("touch fl 50");
		Transform camera = Object.FindObjectOfType<CameraController>().transform;
		Assert.Equal(car.position.x, camera.position.x);
		// The camera offset is 0, 3, -7, so it has the same x and sits 7 units behind in z.
		Assert.Equal(car.position.z - 7, camera.position.z, 3);
	}
}
