// A plain stand-in for Steamworks.NET's SteamManager script (not Steamworks): a MonoBehaviour
// with an Update that does nothing, so NikBehaviour can find it and send it Update.
using UnityEngine;

public class SteamManager : MonoBehaviour
{
	private void Update() { }
}
