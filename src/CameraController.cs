using UnityEngine;

public class CameraController : MonoBehaviour
{
	Transform player;
	Vector3 offset = new Vector3(0, 3, -7); //Камера сзади машины
	bool crash;
	float speed; //Скорость после аварии
	// Start is called before the first frame update
	void Start()
	{
		player = GameObject.FindGameObjectWithTag("Player").transform;
	}

	void LateUpdate()
	{
		if (!crash)
		{
			transform.position = player.position + offset;
		}
		else if (speed > 0)
		{
			//Камера едет дальше и тормозит как машина
			transform.Translate(Vector3.forward * Time.deltaTime * speed);
			speed -= Time.deltaTime * 10;
		}
	}
	/// <summary>
	/// After a crash the camera starts at crash z minus 7 and coasts on, losing 10 speed a second:
	/// from 40 it stops after 4 s.
	/// </summary>
	public void Speed(float speed, float z)
	{
		crash = true;
		this.speed = speed;
		transform.position = new Vector3(transform.position.x, transform.position.y, z + offset.z);
	}
}
