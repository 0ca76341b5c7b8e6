/*
 * Measures a level piece's height from its floor child and, each frame, reports the piece to
 * GameController once the player is far enough above it; Init readies the piece and its coins for
 * reuse.
 */
using UnityEngine;

public class LevelItem : MonoBehaviour {
	private GameObject player;
	public string levelName = "Level0";
	
	private LevelCoin[] levelCoins;
	
	private bool isRemoved = false;
	private float distToPlayer;
	private float distToRemove = 10;
	
	private float totalHeight = 0;
	
	void Awake () {
		player = GameObject.FindGameObjectWithTag("Player");
		
		levelCoins = gameObject.GetComponentsInChildren<LevelCoin>();
		
		foreach( Transform child in transform ){
			if( child.tag == "LevelFloor") {
				// The last child tagged LevelFloor sets the height; with none it stays 0.
				totalHeight = child.localPosition.y + child.GetComponent<Collider2D>().bounds.size.y;
			}
		}
	}
	
	void Update () {
		if( player == null && !isRemoved )
			return;
		// Positive when the player is above the piece's top; at 10 or more the piece is reported.
		distToPlayer = (player.transform.position-transform.position).y - totalHeight;
		
		if( distToPlayer >= distToRemove ){
			isRemoved = true;
			GameController.LevelItemUpdate( gameObject );
		}
	}
	
	public void Init () {
		isRemoved = false;
		
		if( levelCoins != null ){
			for( int i = 0; i < levelCoins.Length; i++ ){
				levelCoins[i].Init();
			}
		}
	}
	
	public float getHeight() {
		return totalHeight;
	}
}
