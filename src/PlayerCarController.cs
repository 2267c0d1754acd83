/*
 * Drives the player's car along the road. Update reads keys or the GameManager flags r, l, f and s
 * to change speed and sideways position, and FixedUpdate moves the car forward by that speed.
 * Position is set directly on the transform and the Rigidbody's velocity is cleared each step. A
 * fast enough hit on a bot car sets crash, which stops both loops and tells GameManager the player
 * has lost.
 */
using UnityEngine;

public class PlayerCarController : MonoBehaviour
{
	Transform ThisTransform;
	[Header("Колеса")]
	public Transform[] wheel;
	[Header("Кузов")]
	public Transform Mesh;
	[Header("Ускорение машины")]
	public int acceleration;
	[Header("Управляемость машины")]
	public int handling;
	[Header("Максимальная скорость машины")]
	public int maxSpeed;
	[Header("Престиж машины")]
	public int prestige;
	GameManager gm;
	public int Wheelspeed = 1000;
	/// <summary>
	/// Forward speed in units per second. Accelerate keeps it at about 1 or above and lets it go
	/// past maxSpeed by at most one frame's gain.
	/// </summary>
	public float speed = 1;
	float minSpeed = 0.1f;
	bool crash;
	Rigidbody rb;
	// Start is called before the first frame update
	void Start()
	{
		ThisTransform = transform;
		rb = GetComponent<Rigidbody>();
		gm = FindObjectOfType(typeof(GameManager)) as GameManager;
	}

	void Update()
	{
		if (!crash)
		{
			Accelerate();
			Turning();
		}
	}
	private void FixedUpdate()
	{
		if (!crash)
		{
			Moving();
		}
	}
	//Вращение колес
	void Turning()
	{
		if (Input.GetKey(KeyCode.D) || gm.r)
		{
			// The bound is checked before moving, so the car can end up one frame's step beyond
			// ±7.5.
			if (ThisTransform.position.x < 7.5f)
			{
				ThisTransform.Translate(Vector3.right * Time.deltaTime * handling);
				Mesh.rotation = Quaternion.Euler(Mesh.rotation.x, 3, 3);
			}
		}
		if (Input.GetKey(KeyCode.A) || gm.l)
		{
			if (ThisTransform.position.x > -7.5f)
			{
				ThisTransform.Translate(-Vector3.right * Time.deltaTime * handling);
				Mesh.rotation = Quaternion.Euler(Mesh.rotation.x, -3, -3);
			}
		}
		if (Input.GetKey(KeyCode.D) && Input.GetKey(KeyCode.A) || gm.r && gm.l)
		{
			Mesh.rotation = Quaternion.Euler(Mesh.rotation.x, 0, 0);
		}
		if (Input.GetKeyUp(KeyCode.D) || Input.GetKeyUp(KeyCode.A))
		{
			Mesh.rotation = Quaternion.Euler(0, 0, 0);
		}
	}
	void Accelerate()
	{
		// When not accelerating, the car slows by 10 per second until it reaches 1.
		if (speed > 1 && !gm.f)
		{
			speed -= Time.deltaTime * 10;
		}
		Mesh.rotation = Quaternion.Euler(0, Mesh.rotation.y, Mesh.rotation.z);
		//Газ
		if (Input.GetKey(KeyCode.W) || gm.f)
		{
			// Gas adds 10 × acceleration per second. With acceleration 3, speed climbs 30 per
			// second, taking about 3.3 seconds to go from 1 to 100.
			if (speed < maxSpeed)
			{
				speed += Time.deltaTime * 10 * acceleration;
				Mesh.rotation = Quaternion.Euler(-2, Mesh.rotation.y, Mesh.rotation.z);
			}
			FindObjectOfType<SoundManager>().Sound(1);
		}
		//Тормоз
		if (Input.GetKey(KeyCode.S) || gm.s)
		{
			if (speed > 1)
			{
				speed -= Time.deltaTime * 10 * acceleration;
				Mesh.rotation = Quaternion.Euler(2, Mesh.rotation.y, Mesh.rotation.z);
			}
		}
	}
	void Moving()
	{
		ThisTransform.position = new Vector3(ThisTransform.position.x, 0, ThisTransform.position.z);
		// minSpeed is added on every physics step without scaling by time. With a 0.02 s step and
		// speed 100, the car moves 2 + 0.1 = 2.1 units per step. Clearing rotation and velocity
		// afterwards keeps the Rigidbody from steering the car.
		ThisTransform.Translate(Vector3.forward * (Time.deltaTime * speed + minSpeed));
		ThisTransform.rotation = Quaternion.Euler(0, 0, 0);
		rb.velocity = new Vector3(0, 0, 0);
		for (int i = 0; i < wheel.Length; i++)
		{
			wheel[i].Rotate(Vector3.right, Time.deltaTime * Wheelspeed);
		}
	}
	//При столкновении с машиной, игрок проиграл
	private void OnCollisionEnter(Collision coll)
	{
		// maxSpeed / 2 uses integer division: with maxSpeed 105 the limit is 52, so a speed of
		// 52.5 crashes. Slower hits leave the run going.
		if (coll.transform.tag == "botcar" && speed > maxSpeed / 2)
		{
			(FindObjectOfType(typeof(CameraController)) as CameraController).Speed(speed, transform.position.z);
			rb.velocity = new Vector3(0, 0, 10);
			Wheelspeed = 0;
			rb.AddForce(-Vector3.forward * 25, ForceMode.Impulse);
			crash = true;
			(FindObjectOfType(typeof(GameManager)) as GameManager).Loose();
			FindObjectOfType<SoundManager>().Sound(2);
		}
	}
}
