/*
 * Runs the garage menu: it creates and reads saved progress in PlayerPrefs, shows a spinning
 * preview of the selected car, and handles buying cars and maps and upgrading car stats. Start
 * fills any missing keys with defaults taken from the car prefabs, marks car 0 and map 0 as owned,
 * and starts a half-second loop that redraws the stat and money texts. Next and Prev swap the
 * preview and write currCar to PlayerPrefs only when that car is owned. GameMode and SetMap write
 * the mode and map keys, and SetMap then loads the game scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class MenuManager : MonoBehaviour
{
	[Header("Массив Машин Игрока")]
	public GameObject[] car; //Массив машин
	[Header("Цилиндр")]
	public GameObject Cylinder; //Цилиндр рядом с машиной
	GameObject _car; //Машина
	GameObject _cylinder;  //Цилиндр
	[Header("Текст стоимости улучшения скорости")]
	public Text Text_speed; //Текст для улучшения машины
	[Header("Текст стоимости улучшения ускорения")]
	public Text Text_acceleration; //Текст для улучшения машины
	[Header("Текст стоимости улучшения Маневренности")]
	public Text Text_maneuver; //Текст для улучшения машины
	[Header("Текст стоимости улучшения престижа")]
	public Text Text_prestige; //Текст для улучшения машины
	[Header("Текст денег")]
	public Text Text_money;//Текст денег
	PlayerCarController pcc;
	float time;//Таймер для вращения машины
	/// <summary>
	/// Index into car, carCost, BoughtCar and the per-car PlayerPrefs keys. Next and Prev keep it
	/// between 0 and car.Length - 1.
	/// </summary>
	int currCar;//Текущая машина
	/// <summary>
	/// Guards the rotation in Update, which touches _car and _cylinder only while this is true.
	/// </summary>
	bool isCarSpawned;//Заспавнена ли машина
	/// <summary>
	/// A value of 1 marks an owned car. Entries mirror the BoughtCar0 to BoughtCar9 keys.
	/// </summary>
	int[] BoughtCar = new int[10];//Купленные машины
	/// <summary>
	/// Prices in the same order as car. Car 0 costs nothing.
	/// </summary>
	int[] carCost = new int[10] { 0, 1000, 2000, 3000, 4000, 5000, 6000, 7000, 8000, 15000 }; //Стоимость машин
	int[] BoughtMap = new int[4]; //Купленные карты
	/// <summary>
	/// Map prices by map index; map 0 is free. BuyAMap reads this array.
	/// </summary>
	int[] mapCost = new int[4] { 0, 10000, 20000, 30000 };//Стоимость карт
	[Header("Кнопка Прокачки")]
	public Button btn_UpGrade; //Кнопка улучшения машины
	[Header("Панель Прокачки")]
	public GameObject GradePanel; //Улучшения
	[Header("Панель Закрытой машины")]
	public GameObject LockPanel; //Панель закрытой машины
	[Header("Стоимость машины")]
	public Text CarCost; //Стоимость машины
	[Header("Характеристики машины")]
	public Text _speed;
	public Text _acceleration; public Text _handleability; public Text _prestige;
	public GameObject[] buyBtn;//Кнопка Покупки карты
	public GameObject btn_next;
	/// <summary>
	/// lockers and buyBtn are indexed by map number minus one, because map 0 has no lock and no buy
	/// button.
	/// </summary>
	public GameObject[] lockers;//Замочек, если карта не куплена
	public Button muslicen;//Лицензия
	public GameObject mustext;//Текст лицензии
	public GameObject arrowRight, arrowLeft;//Переключение машин
											// Start is called before the first frame update
	void Start()
	{
		Time.timeScale = 1f;//Если в паузе, в игру возвращаемся нормальной
		#region Улучшения Машин
		if (!PlayerPrefs.HasKey("money"))
		{
			PlayerPrefs.SetInt("money", 0);
		}
		// Defaults come from each prefab's PlayerCarController values, so car must hold at least
		// ten entries with that component. A key that already exists is never overwritten, so
		// upgraded stats stay saved across restarts.
		for (int i = 0; i < 10; i++)
		{
			if (!PlayerPrefs.HasKey("MaxSpeedCar" + i))
			{
				PlayerPrefs.SetInt("MaxSpeedCar" + i, car[i].GetComponent<PlayerCarController>().maxSpeed);
			}
		}
		for (int i = 0; i < 10; i++)
		{
			if (!PlayerPrefs.HasKey("AccelerationCar" + i))
			{
				PlayerPrefs.SetInt("AccelerationCar" + i, car[i].GetComponent<PlayerCarController>().acceleration);
			}
		}
		for (int i = 0; i < 10; i++)
		{
			if (!PlayerPrefs.HasKey("HandlingCar" + i))
			{
				PlayerPrefs.SetInt("HandlingCar" + i, car[i].GetComponent<PlayerCarController>().handling);
			}
		}
		for (int i = 0; i < 10; i++)
		{
			if (!PlayerPrefs.HasKey("PrestigeCar" + i))
			{
				PlayerPrefs.SetInt("PrestigeCar" + i, car[i].GetComponent<PlayerCarController>().prestige);
			}
		}

		// The upgrade counters start at 0. The upgrade methods stop at 5 and Display shows (max)
		// at 5.
		for (int i = 0; i < 10; i++)
		{
			if (!PlayerPrefs.HasKey("GraidCountSpeed" + i))
			{
				PlayerPrefs.SetInt("GraidCountSpeed" + i, 0);
			}
		}
		for (int i = 0; i < 10; i++)
		{
			if (!PlayerPrefs.HasKey("GraidCountAcceleration" + i))
			{
				PlayerPrefs.SetInt("GraidCountAcceleration" + i, 0);
			}
		}
		for (int i = 0; i < 10; i++)
		{
			if (!PlayerPrefs.HasKey("GraidCountHandling" + i))
			{
				PlayerPrefs.SetInt("GraidCountHandling" + i, 0);
			}
		}
		for (int i = 0; i < 10; i++)
		{
			if (!PlayerPrefs.HasKey("GraidCountPrestige" + i))
			{
				PlayerPrefs.SetInt("GraidCountPrestige" + i, 0);
			}
		}

		// A missing key is saved as 0, meaning not owned. An existing key is copied into the array
		// so the menu checks can read ownership directly.
		for (int i = 0; i < 4; i++)
		{
			if (!PlayerPrefs.HasKey("BoughtMap" + i))
			{
				PlayerPrefs.SetInt("BoughtMap" + i, 0);
				BoughtMap[i] = 0;
			}
			else
			{
				BoughtMap[i] = PlayerPrefs.GetInt("BoughtMap" + i);
			}
		}
		for (int i = 0; i < 10; i++)
		{
			if (!PlayerPrefs.HasKey("BoughtCar" + i))
			{
				PlayerPrefs.SetInt("BoughtCar" + i, 0);
				BoughtCar[i] = 0;
			}
			else
			{
				BoughtCar[i] = PlayerPrefs.GetInt("BoughtCar" + i);
			}
		}
		//Дал первую машину просто так, чтобы пропустить закрытую 
		BoughtCar[0] = 1;
		PlayerPrefs.SetInt("BoughtCar" + 0, 1);
		// The upgrade panel opens or closes only for an owned car. Clicking it on a locked car
		// does nothing.
		btn_UpGrade.onClick.AddListener(() =>
		{
			if (BoughtCar[currCar] == 1)
			{
				GradePanel.SetActive(!GradePanel.active);
			}
		});
		#endregion
		#region Локи карт
		// Starts at 1 because map 0 has no lock. Each owned map hides its lock and its buy button.
		for (int i = 1; i < 4; i++)
		{
			if (PlayerPrefs.GetInt("BoughtMap" + i) == 1)
			{
				lockers[i - 1].SetActive(false);
				buyBtn[i - 1].SetActive(false);
			}
		}
		//Аналогично
		arrowLeft.SetActive(false);
		// Map 0 is marked owned whatever the saved value was, just as car 0 is above.
		BoughtMap[0] = 1;
		PlayerPrefs.SetInt("BoughtMap" + 0, 1);
		#endregion
		#region Текст лицензии
		muslicen.onClick.AddListener(() =>
		{
			mustext.SetActive(!mustext.active);
		});
		#endregion
		//Сохраняем тек машину
		PlayerPrefs.SetInt("currCar", 0);
		// The display coroutine restarts itself every 0.5 seconds, so the texts follow changes to
		// money and stats while the menu is open.
		StartCoroutine("display");
	}

	// Update is called once per frame
	void Update()
	{
		//Вращение в меню
		if (isCarSpawned)
		{
			// The angle is set from elapsed time rather than added to each frame: 30 degrees per
			// second. Because both objects use the same formula, the car and the cylinder stay
			// aligned.
			_car.transform.rotation = Quaternion.Euler(0, Time.time * 30, 0);
			_cylinder.transform.rotation = Quaternion.Euler(0, Time.time * 30, 0);
		}
	}
	#region Ютуб
	public void Click_YoutubeButton()
	{
		Application.OpenURL("https://www.youtube.com/channel/EXAMPLE_CHANNEL_ID?sub_confirmation=1");
	}
	#endregion
	#region Прокачки
	/// <summary>
	/// The money check is strictly greater. With MaxSpeedCar 100 the price is 1000, so 1000 money
	/// is not enough but 1001 is. After the upgrade money drops by 1000, speed becomes 105 and the
	/// price label shows 1050. At most five upgrades are allowed per car.
	/// </summary>
	public void SpeedUpGrade()
	{
		if (PlayerPrefs.GetInt("money") > PlayerPrefs.GetInt("MaxSpeedCar" + currCar) * 10 && PlayerPrefs.GetInt("GraidCountSpeed" + currCar) < 5)
		{
			PlayerPrefs.SetInt("money", PlayerPrefs.GetInt("money") - PlayerPrefs.GetInt("MaxSpeedCar" + currCar) * 10);
			PlayerPrefs.SetInt("MaxSpeedCar" + currCar, PlayerPrefs.GetInt("MaxSpeedCar" + currCar) + 5);
			PlayerPrefs.SetInt("GraidCountSpeed" + currCar, PlayerPrefs.GetInt("GraidCountSpeed" + currCar) + 1);
			Text_speed.text = (PlayerPrefs.GetInt("MaxSpeedCar" + currCar) * 10).ToString();
			Text_money.text = PlayerPrefs.GetInt("money").ToString();
		}
	}
	/// <summary>
	/// Costs 100 per current point and adds one point. For example, acceleration 3 needs more than
	/// 300 money, costs 300, and becomes 4 with a next price of 400.
	/// </summary>
	public void AccelerationUpGrade()
	{
		if (PlayerPrefs.GetInt("money") > PlayerPrefs.GetInt("AccelerationCar" + currCar) * 100 && PlayerPrefs.GetInt("GraidCountAcceleration" + currCar) < 5)
		{
			PlayerPrefs.SetInt("money", PlayerPrefs.GetInt("money") - PlayerPrefs.GetInt("AccelerationCar" + currCar) * 100);
			PlayerPrefs.SetInt("AccelerationCar" + currCar, PlayerPrefs.GetInt("AccelerationCar" + currCar) + 1);
			PlayerPrefs.SetInt("GraidCountAcceleration" + currCar, PlayerPrefs.GetInt("GraidCountAcceleration" + currCar) + 1);
			Text_acceleration.text = (PlayerPrefs.GetInt("AccelerationCar" + currCar) * 100).ToString();
			Text_money.text = PlayerPrefs.GetInt("money").ToString();
		}
	}
	/// <summary>
	/// Same rule as acceleration, applied to handling: the price is the current value times 100,
	/// the stat gains one point, and the limit is five upgrades.
	/// </summary>
	public void HandlingUpGrade()
	{
		if (PlayerPrefs.GetInt("money") > PlayerPrefs.GetInt("HandlingCar" + currCar) * 100 && PlayerPrefs.GetInt("GraidCountHandling" + currCar) < 5)
		{
			PlayerPrefs.SetInt("money", PlayerPrefs.GetInt("money") - PlayerPrefs.GetInt("HandlingCar" + currCar) * 100);
			PlayerPrefs.SetInt("HandlingCar" + currCar, PlayerPrefs.GetInt("HandlingCar" + currCar) + 1);
			PlayerPrefs.SetInt("GraidCountHandling" + currCar, PlayerPrefs.GetInt("GraidCountHandling" + currCar) + 1);
			Text_maneuver.text = (PlayerPrefs.GetInt("HandlingCar" + currCar) * 100).ToString();
			Text_money.text = PlayerPrefs.GetInt("money").ToString();
		}
	}
	/// <summary>
	/// Same rule again for prestige: price equals value times 100, one point per purchase, at most
	/// five purchases per car.
	/// </summary>
	public void PrestigeUpGrade()
	{
		if (PlayerPrefs.GetInt("money") > PlayerPrefs.GetInt("PrestigeCar" + currCar) * 100 && PlayerPrefs.GetInt("GraidCountPrestige" + currCar) < 5)
		{
			PlayerPrefs.SetInt("money", PlayerPrefs.GetInt("money") - PlayerPrefs.GetInt("PrestigeCar" + currCar) * 100);
			PlayerPrefs.SetInt("PrestigeCar" + currCar, PlayerPrefs.GetInt("PrestigeCar" + currCar) + 1);
			PlayerPrefs.SetInt("GraidCountPrestige" + currCar, PlayerPrefs.GetInt("GraidCountPrestige" + currCar) + 1);
			Text_prestige.text = (PlayerPrefs.GetInt("PrestigeCar" + currCar) * 100).ToString();
			Text_money.text = PlayerPrefs.GetInt("money").ToString();
		}
	}
	#endregion
	/// <summary>
	/// The controller is disabled so the preview car does not read input or drive. Its instance is
	/// kept in _car so Next, Prev and DestroyCar can replace or remove it.
	/// </summary>
	public void SpawnCar()
	{
		_cylinder = Instantiate(Cylinder);
		_car = Instantiate(car[currCar]);
		_car.GetComponent<PlayerCarController>().enabled = false;
		isCarSpawned = true;
	}
	public void DestroyCar()
	{
		Destroy(_cylinder);
		Destroy(_car);
		isCarSpawned = false;
	}
	/// <summary>
	/// Unlike the upgrades, an equal amount is enough here: with 1000 money, car 1 (price 1000) is
	/// bought and 0 is left. A successful purchase also saves this car as the current one.
	/// </summary>
	public void BuyACar()
	{
		if (PlayerPrefs.GetInt("money") >= carCost[currCar])
		{
			BoughtCar[currCar] = 1;
			PlayerPrefs.SetInt("money", PlayerPrefs.GetInt("money") - carCost[currCar]);
			LockPanel.SetActive(false);
			btn_next.SetActive(true);
			//Сохраняем текущую машину, когда куплена
			PlayerPrefs.SetInt("currCar", currCar);
			PlayerPrefs.SetInt("BoughtCar" + currCar, 1);
		}
	}
	#region Перелистывание машин
	/// <summary>
	/// Replaces the preview with the next car. A locked car shows its price and hides btn_next. An
	/// owned car is saved as currCar, so the saved car is always an owned one. The arrows are then
	/// updated so neither points past either end of the list.
	/// </summary>
	public void Next()
	{
		if (currCar < car.Length - 1)
		{
			Destroy(_car.gameObject);
			currCar++;
			_car = Instantiate(car[currCar]);
			_car.GetComponent<PlayerCarController>().enabled = false;
			isCarSpawned = true;
			Display();
			if (PlayerPrefs.GetInt("BoughtCar" + currCar) == 0)
			{
				GradePanel.SetActive(false);
				LockPanel.SetActive(true);
				CarCost.text = carCost[currCar].ToString();
				btn_next.SetActive(false);
			}
			else
			{
				LockPanel.SetActive(false);
				btn_next.SetActive(true);
				PlayerPrefs.SetInt("currCar", currCar);
			}
		}
		if (currCar == car.Length - 1)
		{
			arrowRight.SetActive(false);
		}

		else
		{
			arrowRight.SetActive(true);
		}
		if (currCar == 0)
		{
			arrowLeft.SetActive(false);
		}

		else
		{
			arrowLeft.SetActive(true);
		}
	}
	/// <summary>
	/// Mirror of Next going backwards, with the same lock, price and arrow handling.
	/// </summary>
	public void Prev()
	{
		if (currCar > 0)
		{
			Destroy(_car.gameObject);
			currCar--;
			_car = Instantiate(car[currCar]);
			_car.GetComponent<PlayerCarController>().enabled = false;
			Display();
			if (PlayerPrefs.GetInt("BoughtCar" + currCar) == 0)
			{
				GradePanel.SetActive(false);
				LockPanel.SetActive(true);
				CarCost.text = carCost[currCar].ToString();
				btn_next.SetActive(false);
			}
			else
			{
				LockPanel.SetActive(false);
				btn_next.SetActive(true);
				PlayerPrefs.SetInt("currCar", currCar);
			}
		}
		if (currCar == car.Length - 1)
		{
			arrowRight.SetActive(false);
		}

		else
		{
			arrowRight.SetActive(true);
		}
		if (currCar == 0)
		{
			arrowLeft.SetActive(false);
		}

		else
		{
			arrowLeft.SetActive(true);
		}
	}
	#endregion
	//В меню обновление характеристик машин
	IEnumerator display()
	{
		// Waits half a second, redraws, then starts a new copy of itself, so exactly one refresh
		// loop runs for as long as this object lives.
		yield return new WaitForSeconds(0.5f);
		Display();
		StartCoroutine("display");
	}
	/// <summary>
	/// The price texts show the next upgrade price: speed times 10, the other stats times 100. The
	/// stat texts show the raw values and add (max) once a counter reaches exactly 5.
	/// </summary>
	void Display()
	{
		Text_speed.text = (PlayerPrefs.GetInt("MaxSpeedCar" + currCar) * 10).ToString();
		Text_acceleration.text = (PlayerPrefs.GetInt("AccelerationCar" + currCar) * 100).ToString();
		Text_maneuver.text = (PlayerPrefs.GetInt("HandlingCar" + currCar) * 100).ToString();
		Text_prestige.text = (PlayerPrefs.GetInt("PrestigeCar" + currCar) * 100).ToString();
		Text_money.text = PlayerPrefs.GetInt("money").ToString();
		if (PlayerPrefs.GetInt("GraidCountSpeed" + currCar) != 5)
		{
			_speed.text = PlayerPrefs.GetInt("MaxSpeedCar" + currCar).ToString();
		}
		else
		{
			_speed.text = PlayerPrefs.GetInt("MaxSpeedCar" + currCar).ToString() + "(max)";
		}
		if (PlayerPrefs.GetInt("GraidCountAcceleration" + currCar) != 5)
		{
			_acceleration.text = PlayerPrefs.GetInt("AccelerationCar" + currCar).ToString();
		}
		else
		{
			_acceleration.text = PlayerPrefs.GetInt("AccelerationCar" + currCar).ToString() + "(max)";
		}

		if (PlayerPrefs.GetInt("GraidCountHandling" + currCar) != 5)
		{
			_handleability.text = PlayerPrefs.GetInt("HandlingCar" + currCar).ToString();
		}
		else
		{
			_handleability.text = PlayerPrefs.GetInt("HandlingCar" + currCar).ToString() + "(max)";
		}
		if (PlayerPrefs.GetInt("GraidCountPrestige" + currCar) != 5)
		{
			_prestige.text = PlayerPrefs.GetInt("PrestigeCar" + currCar).ToString();
		}
		else
		{
			_prestige.text = PlayerPrefs.GetInt("PrestigeCar" + currCar).ToString() + "(max)";
		}
	}
	/// <summary>
	/// Loads build index 1 and then sends a named event through the LANRIDORFlurry object. That
	/// object must exist in the scene, or the cast result is null and the call throws.
	/// </summary>
	public void Game()
	{
		Application.LoadLevel(1);
		(FindObjectOfType(typeof(LANRIDORFlurry)) as LANRIDORFlurry).pSetEventStr("Tap Play Game"); //отправка эвента на флюрри
	}
	/// <summary>
	/// Saved as GameMode. MapGenerator.CarSpawn turns the negative-x lane cars around when this
	/// value is 2.
	/// </summary>
	public void GameMode(int n)
	{
		PlayerPrefs.SetInt("GameMode", n);
	}
	public void Close()
	{
		Application.Quit();
	}

	/// <summary>
	/// numberMap must be 1 to 3, because buyBtn is indexed by numberMap - 1. The purchase goes
	/// through when money is at least the price.
	/// </summary>
	public void BuyAMap(int numberMap)
	{
		if (mapCost[numberMap] <= PlayerPrefs.GetInt("money"))
		{
			PlayerPrefs.SetInt("money", PlayerPrefs.GetInt("money") - mapCost[numberMap]);
			PlayerPrefs.SetInt("BoughtMap" + numberMap, 1);
			buyBtn[numberMap - 1].SetActive(false);
		}
	}
	/// <summary>
	/// A game starts only on an owned map. The index saved as currmap decides which block set
	/// MapGenerator lays.
	/// </summary>
	public void SetMap(int map)
	{
		if (PlayerPrefs.GetInt("BoughtMap" + map) == 1)
		{
			PlayerPrefs.SetInt("currmap", map);
			GameObject.Find("Canvas").transform.Find("Panel").gameObject.SetActive(true);
			Game();
		}
	}
}
