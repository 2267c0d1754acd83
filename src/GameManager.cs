using UnityEngine;

public class GameManager : MonoBehaviour
{
	[Header("Массив Машин Игрока")]
	public GameObject[] car; //Массив машин
	[Header("Кнопки управления")]
	public bool r, l, f, s; //Вправо, влево, газ, тормоз
	Transform player; //Машина игрока
	PlayerCarController pcc;
	MapGenerator map;
	float startZ; //Откуда поехали
	float driven; //Сколько блоков проехали
	// Awake is called before MapGenerator looks for the player
	void Awake()
	{
		int i = PlayerPrefs.GetInt("currCar");
		player = Instantiate(car[i]).transform;
		pcc = player.GetComponent<PlayerCarController>();
		// Saved stats replace the prefab's; a key never saved gives 0.
		pcc.maxSpeed = PlayerPrefs.GetInt("MaxSpeedCar" + i);
		pcc.acceleration = PlayerPrefs.GetInt("AccelerationCar" + i);
		pcc.handling = PlayerPrefs.GetInt("HandlingCar" + i);
		pcc.prestige = PlayerPrefs.GetInt("PrestigeCar" + i);
		startZ = player.position.z;
		map = FindObjectOfType<MapGenerator>();
	}

	// Update is called once per frame
	void Update()
	{
		//Каждый блок (size z = 20) новый блок и машины
		if (player.position.z - startZ >= driven + 20)
		{
			// At most one block per frame: with startZ 0 the first spawn comes at z 20, the next
			// at 40.
			driven += 20;
			map.Spawn();
			map.CarSpawn();
		}
	}
	//Проигрыш: заработок за заезд
	public void Loose()
	{
		// The distance is cut to whole units before the multiply: 57.8 driven at prestige 3 pays
		// 171.
		PlayerPrefs.SetInt("money", PlayerPrefs.GetInt("money") + (int)(player.position.z - startZ) * pcc.prestige);
	}
}
