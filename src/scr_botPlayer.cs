using UnityEngine;

//Sits on a bot's avatar: the bot's player index and the face shown with its guesses.
public class scr_botPlayer : MonoBehaviour
{
	public int id;
	public Sprite portrait;
}
