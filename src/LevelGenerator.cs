/*
 * Builds a vertical stack of level pieces from prefabs and recycles them as the player climbs.
 * InitLevelItems destroys the old pieces and instantiates a hidden pool sized by the saved level.
 * GenerateLevelItems then places a start piece and three pool pieces upward. Pieces move between
 * the pooled list and the live list in createLevel and removeLevel, while currLevelItemPos tracks
 * where the next piece goes.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelGenerator : MonoBehaviour {
	/// <summary>
	/// Pooled, inactive pieces that createLevel may place next; a placed piece moves to
	/// liveLevelItems until removeLevel returns it.
	/// </summary>
	private List<GameObject> currLevelItems = new List<GameObject>();
	private List<GameObject> liveLevelItems = new List<GameObject>();
	public GameObject[] levelItems;
	public GameObject[] levelItemsExtra; // Extra level items, used when level not high enough
	
	public GameObject playerExplosion;
	
	private GameObject startLevelItem;
	/// <summary>
	/// Number of regular prefabs from the saved level onward that go into the pool; also subtracted
	/// from the total shown in the log.
	/// </summary>
	private int levelItemOffset = 3;
	private int levelStartOffset = 1;
	
	private Vector3 currLevelItemPos = new Vector3();
	
	/// <summary>
	/// Home rebuilds only when flagged and then clears the flag, so the following start reuses the
	/// layout built at home; start and continue set it so the next event rebuilds.
	/// </summary>
	private bool needToGenerateLevel = true;
	
	// Use this for initialization
	void Awake () {
		Debug.Log("Total Level: " + (levelItems.Length-levelItemOffset));
		ObjectPool pool = new ObjectPool( playerExplosion, 1, delegate(GameObject go){});
		ObjectPoolManager.Instance.CreatePool(PlayerExplosion.Type, pool);
		
		GameController.OnGameHome += OnGameHome;
		GameController.OnGameStart += OnGameStart;
		GameController.OnGameContinue += OnGameContinue;
		GameController.OnLevelItemUpdate += OnLevelItemUpdate;
	}
	
	void OnDestroy () {
		GameController.OnGameHome -= OnGameHome;
		GameController.OnGameStart -= OnGameStart;
		GameController.OnGameContinue -= OnGameContinue;
		GameController.OnLevelItemUpdate -= OnLevelItemUpdate;
	}
	
	void OnGameHome () {
		if( needToGenerateLevel ){
			InitLevelItems();
			GenerateLevelItems();
		}
		needToGenerateLevel = false;
	}
	
	void OnGameStart () {
		if( needToGenerateLevel ){
			InitLevelItems();
			GenerateLevelItems();
		}
		needToGenerateLevel = true;
	}
	
	void OnGameContinue () {
		if( needToGenerateLevel ){
			InitLevelItems();
			GenerateLevelItems();
		}
		needToGenerateLevel = true;
	}
	
	void OnLevelItemUpdate (GameObject levelItem) {
		// The new piece is placed before the passed piece goes back to the pool, so the random
		// pick cannot reuse it at once.
		createRandomLevel();
		removeLevel( levelItem );
	}
	
	void InitLevelItems () {
		if( startLevelItem != null )
			Object.Destroy( startLevelItem );
		startLevelItem = null;
		
		foreach( GameObject go in liveLevelItems ){
			Object.Destroy(go);
		}
		liveLevelItems.Clear();
		
		foreach( GameObject go in currLevelItems ){
			Object.Destroy(go);
		}
		currLevelItems.Clear();
		
		// Bottom of the next piece; each placed piece raises y by its height less 0.1, so
		// neighbours overlap slightly.
		currLevelItemPos.Set(0, -3, 0);
		
		// Init Start Level
		startLevelItem = (GameObject)Object.Instantiate(levelItems[0]);
		startLevelItem.SetActive(false);
		
		// Init Extra Level
		for( int i = 0; i < levelItemsExtra.Length; i++ ){
			GameObject go = (GameObject)Object.Instantiate(levelItemsExtra[i]);
			go.SetActive(false);
			currLevelItems.Add( go );
		}
		
		// Properties
		int level = GameData.Instance.GetLevel();
		// For example, level 5 with 10 prefabs gives levelEnd 8 and offset 1, so prefabs 4 to 7
		// are pooled; level 9 clamps levelEnd to 10 and pools prefabs 8 and 9.
		int levelEnd = level + levelItemOffset;
		if( level >= levelItems.Length )
			level = levelItems.Length-1;
		if( levelEnd > levelItems.Length )
			levelEnd = levelItems.Length;
		
		// Above level 1 the pool also takes the prefab one below the current level.
		if( level > 1 )
			levelStartOffset = 1;
		else
			levelStartOffset = 0;

		// Regular Level
		for( int i = level - levelStartOffset; i < levelEnd; i++ ){
			GameObject go = (GameObject)Object.Instantiate(levelItems[i]);
			go.SetActive(false);
			currLevelItems.Add( go );
		}
	}
	
	void GenerateLevelItems () {
		// Start Item
		startLevelItem.SetActive(true);
		startLevelItem.transform.parent = transform;
		startLevelItem.transform.position = new Vector3(currLevelItemPos.x, currLevelItemPos.y, currLevelItemPos.z);
		startLevelItem.SendMessage("Init");
		currLevelItemPos.y += startLevelItem.GetComponent<LevelItem>().getHeight()-0.1f;
		
		// Offset Item
		for( int i = 0; i < 3; i++ ){
			// The first piece above the start is either the most recently added pool entry, a
			// regular prefab when any were added, or a random one.
			if( i == 0 ){
				if( Random.Range(0,2) == 0 )
					createLevel( currLevelItems[currLevelItems.Count-1] );
				else
					createRandomLevel();
			}
			else{
				createRandomLevel();
			}
		}
	}
	
	void createLevel (GameObject levelItem) {
		// A piece that is already live is ignored, and the position does not advance.
		if( currLevelItems.Contains(levelItem) ){
			currLevelItems.Remove(levelItem);
			liveLevelItems.Add( levelItem );
			
			// Level
			levelItem.SetActive(true);
			levelItem.transform.parent = transform;
			levelItem.transform.position = new Vector3(currLevelItemPos.x, currLevelItemPos.y, currLevelItemPos.z);
			levelItem.SendMessage("Init");
			currLevelItemPos.y += levelItem.GetComponent<LevelItem>().getHeight()-0.1f;
		}
	}
	
	void removeLevel (GameObject levelItem) {
		if( liveLevelItems.Contains( levelItem ) ){
			currLevelItems.Add(levelItem);
			liveLevelItems.Remove( levelItem );
		}
		// Deactivates even a piece that was not live, such as the start piece, which belongs to
		// neither list and is hidden without being pooled.
		levelItem.SetActive(false);
	}
	
	void createRandomLevel () {
		// Nothing is placed while every pooled piece is live.
		if( currLevelItems.Count == 0 ) return;
		createLevel( currLevelItems[Random.Range(0,currLevelItems.Count)] );
	}
}
