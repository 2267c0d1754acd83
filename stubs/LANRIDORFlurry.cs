// A plain stand-in for the maker's Flurry analytics wrapper: it sends nothing and prints the event's name.
using UnityEngine;

public class LANRIDORFlurry : MonoBehaviour
{
	public void pSetEventStr(string eventName)
	{
		System.Console.WriteLine("analytics event: " + eventName);
	}
}
