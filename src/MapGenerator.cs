/*
 * Builds an endless road from randomly chosen terrain blocks and places bot cars ahead of the
 * player. Spawn reads the saved map choice and instantiates one block 20 units past the current
 * spawn point. It then moves that point to the block's fourth child, so each call joins the next
 * block to the end of the last one. Start finds the player and lays four blocks before the first
 * frame. CarSpawn uses the player's position and the saved game mode to put up to four cars on the
 * lane offsets.
 */
using UnityEngine;

public class MapGenerator : MonoBehaviour
{
	[Header("Блоки террейна Джунгли")]
	public GameObject[] block_Jungle; //префабы блоков
	[Header("Блоки террейна Winter")]
	public GameObject[] block_Winter; //префабы блоков
	[Header("Блоки террейна Desert")]
	public GameObject[] block_Desert; //префабы блоков
	[Header("Блоки террейна Grass")]
	public GameObject[] block_Grass; //префабы блоков
	/// <summary>
	/// Cursor shared by all Spawn calls. It starts at the origin, so the first block lands at z =
	/// 20, and each call then moves it to the end marker of the block it just created.
	/// </summary>
	Vector3 spawnPoint = Vector3.zero; //стартовая точка для появления блока
	/// <summary>
	/// Lane x offsets. Indices 0 and 1 are the positive-x lanes and 2 and 3 the negative-x lanes;
	/// CarSpawn picks from one pair or the other.
	/// </summary>
	float[] line = { 2.5f, 6.5f, -2.5f, -6.5f }; //линии на дороге
	[Header("Машины")]
	public GameObject[] botsCar; //Префабы ботов
	Transform player;
	// Start is called before the first frame update
	void Start()
	{
		// Needs an object tagged Player in the scene, or this throws before any block is laid.
		// CarSpawn uses this transform later to place cars ahead of the player.
		player = GameObject.FindGameObjectWithTag("Player").transform;
		for (int i = 0; i < 4; i++)
		{
			Spawn();
		}
	}
	public void Spawn()
	{
		// The saved map index picks the prefab set: 0 jungle, 1 desert, 2 grass, 3 winter. Any
		// other value lays no block and leaves spawnPoint unchanged. The chosen array must not be
		// empty, because Random.Range(0, 0) returns 0 and indexing an empty array throws. Each
		// block needs at least four children, since child 3 becomes the next spawn point.
		if (PlayerPrefs.GetInt("currmap") == 0)
		{
			GameObject block = Instantiate(block_Jungle[Random.Range(0, block_Jungle.Length)], new Vector3(spawnPoint.x, spawnPoint.y, spawnPoint.z + 20), Quaternion.Euler(270, -90, 0));//создаем сегменты уровня
																																																													//size z = 20
			spawnPoint = new Vector3(block.transform.GetChild(3).position.x, block.transform.GetChild(3).position.y, block.transform.GetChild(3).position.z);//Переносим стартованую точку вперед
		}
		if (PlayerPrefs.GetInt("currmap") == 3)
		{
			GameObject block = Instantiate(block_Winter[Random.Range(0, block_Winter.Length)], new Vector3(spawnPoint.x, spawnPoint.y, spawnPoint.z + 20), Quaternion.Euler(270, -90, 0));//создаем сегменты уровня
																																																													//size z = 20
			spawnPoint = new Vector3(block.transform.GetChild(3).position.x, block.transform.GetChild(3).position.y, block.transform.GetChild(3).position.z);//Переносим стартованую точку вперед
		}
		if (PlayerPrefs.GetInt("currmap") == 1)
		{
			GameObject block = Instantiate(block_Desert[Random.Range(0, block_Desert.Length)], new Vector3(spawnPoint.x, spawnPoint.y, spawnPoint.z + 20), Quaternion.Euler(270, -90, 0));//создаем сегменты уровня
																																																												//size z = 20
			spawnPoint = new Vector3(block.transform.GetChild(3).position.x, block.transform.GetChild(3).position.y, block.transform.GetChild(3).position.z);//Переносим стартованую точку вперед
		}
		if (PlayerPrefs.GetInt("currmap") == 2)
		{
			GameObject block = Instantiate(block_Grass[Random.Range(0, block_Grass.Length)], new Vector3(spawnPoint.x, spawnPoint.y, spawnPoint.z + 20), Quaternion.Euler(270, -90, 0));//создаем сегменты уровня
																																																												//size z = 20
			spawnPoint = new Vector3(block.transform.GetChild(3).position.x, block.transform.GetChild(3).position.y, block.transform.GetChild(3).position.z);//Переносим стартованую точку вперед
		}
	}
	public void CarSpawn()
	{
		// Mode 2 turns cars on the negative-x lanes by 180 degrees. In every other mode all cars
		// face the same way as the player.
		if (PlayerPrefs.GetInt("GameMode") == 2)
		{
			// Random.Range(0, 5) is drawn again on every check of the loop condition, so the
			// number of cars per call varies from zero to four.
			for (int i = 0; i < Random.Range(0, 5); i++)
			{
				if (Random.Range(0, 2) == 0)
				{
					// Each car appears at ground height, 100 to 200 units ahead of the player's
					// current z. Its prefab is chosen at random from botsCar.
					Instantiate(botsCar[Random.Range(0, botsCar.Length)], new Vector3(line[Random.Range(0, 2)], 0, player.position.z + Random.Range(100f, 200f)), Quaternion.Euler(0, 0, 0));
				}
				else
				{
					Instantiate(botsCar[Random.Range(0, botsCar.Length)], new Vector3(line[Random.Range(2, 4)], 0, player.position.z + Random.Range(100f, 200f)), Quaternion.Euler(0, 180, 0));
				}
			}
		}

		else
		{
			for (int i = 0; i < Random.Range(0, 5); i++)
			{
				if (Random.Range(0, 2) == 0)
				{
					Instantiate(botsCar[Random.Range(0, botsCar.Length)], new Vector3(line[Random.Range(0, 2)], 0, player.position.z + Random.Range(100f, 200f)), Quaternion.Euler(0, 0, 0));
				}
				else
				{
					Instantiate(botsCar[Random.Range(0, botsCar.Length)], new Vector3(line[Random.Range(2, 4)], 0, player.position.z + Random.Range(100f, 200f)), Quaternion.Euler(0, 0, 0));
				}
			}
		}
	}
}
