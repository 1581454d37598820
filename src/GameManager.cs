/*
 * Runs the match. It spawns a fixed crowd of AI players at startup and builds the local player
 * when a game starts. Each frame it drives every live player, runs the collision checks, revives
 * dead AI in place and ends the run when the local player dies. All players live in the one
 * allPlayers list, which the collision system, the position picker and the per-frame sync all
 * read. Each player is a plain object tied to a head object, a spring-joined trail object, a line
 * renderer and a name label, and SetPlayers copies its state onto them every frame.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameManager : MonoBehaviour {
	/// <summary>
	/// Number of AI players created once in Start; dead ones are reused rather than replaced, so
	/// the AI count stays at this value.
	/// </summary>
	public static int enemyCount = 25;
	public static int playerID;

	public Camera myCamera;
	public Transform nameCanvas;
	public GameObject nameTxtPrefab;
	public static GameManager instance;
	public GameState gameState;
	public Transform playerTransform;
	public List<Player> allPlayers;
	public Player myPlayer;
	public GameObject aiPrefab;
	public nameScript names;
	public LeaderboardManager leaderboard;
	public GUiManager guiManager;

	public GameObject trailPrefab;
    private void Awake()
    {
		Application.targetFrameRate = 60;
        instance = this;
		// Starting in the menu state makes Update and FixedUpdate skip the local player until
		// StartGame has created it.
		gameState = GameState.MainMenu;
	}
    private void Start()
    {
        // The list must exist before SpawnAI runs, because GetUniquePosition reads it to keep each
        // new player apart from those already placed.
        allPlayers = new List<Player>();

        for (int i = 0; i < enemyCount; i++)
        {
            SpawnAI();
        }

		// Centres the camera on the 10 to 90 spawn square while the menu is shown, keeping its
		// depth.
		myCamera.transform.position = new Vector3(50, 50, myCamera.transform.position.z);
	}

	public void StartGame (bool isRewarded) {

		// Wires a fresh local player the same way SpawnAI wires an AI one, but with the selected
		// skin, the chosen name and a zero score, then switches to InGame and the in-game UI.
		XpManager.instance.ResetValuesForStart();
		myCamera.orthographicSize = 9;
        myPlayer = new PlayerControl();
        Vector2 pos = GetUniquePosition();

		GameObject aGo = Instantiate(aiPrefab, pos, Quaternion.identity);
        myPlayer.headTransform = aGo.transform;
        myPlayer.mainRigidbody = aGo.GetComponent<Rigidbody2D>();
        myPlayer.Position = pos;
        myPlayer.sprite = aGo.GetComponent<SpriteRenderer>();
        myPlayer.skin = SkinManager.instance.selectedSkin;
        myPlayer.sprite.sprite = myPlayer.skin.car;
        myPlayer.score = 0;

        names.setPlayerName();

        GameObject nameGo = Instantiate(nameTxtPrefab, pos, Quaternion.identity);
		nameGo.name = "asd";
		myPlayer.nameTxt = nameGo.GetComponent<Text>();
		myPlayer.nameTxt.transform.SetParent(nameCanvas);
		myPlayer.nameTxt.transform.localScale = Vector3.one;
       
        myPlayer.name = names.getPlayerName();
        myPlayer.nameTxt.text = myPlayer.name;

        gameState = GameState.InGame;

        // The trail starts at a random point two units from the head, measured in 3D so z can be
        // off too; the distance joint then ties it to the head's rigidbody.
        GameObject trailInstance = Instantiate(trailPrefab, (Vector3)myPlayer.Position + Random.onUnitSphere * 2, Quaternion.identity);
        myPlayer.trailRigidbody = trailInstance.GetComponent<Rigidbody2D>();
        trailInstance.GetComponent<DistanceJoint2D>().connectedBody = myPlayer.mainRigidbody;
        myPlayer.spring = trailInstance.GetComponent<DistanceJoint2D>();
        trailInstance.GetComponent<SpriteRenderer>().sprite = myPlayer.skin.topuz;

        myPlayer.line = aGo.GetComponent<LineRenderer>();
        myPlayer.line.material.mainTexture = myPlayer.skin.line;
        trailInstance.GetComponent<SpriteRenderer>().color = myPlayer.sprite.color;

        myPlayer.MyStart();

        allPlayers.Add(myPlayer);
        guiManager.SetStartGameUI();

		// A rewarded start grants 30 to 44 XP, because the integer Random.Range leaves out its
		// upper bound.
		if (isRewarded)
		{
			myPlayer.EarnExp(Random.Range(30, 45));
		}
	}

    private void FixedUpdate()
    {
		if (gameState == GameState.InGame)
		{
			myPlayer.MyFixedUpdate();
		}

		// AI players are driven apart from the local player: IsPlayer excludes the local player,
		// which is only updated above while in game, and dead AI are skipped until ReStartEnemy
		// revives them.
		for (int x = 0; x < allPlayers.Count; x++)
		{
			Player enemy = allPlayers[x];
			if (enemy.IsPlayer() == false && enemy.isDead == false)
			{
				enemy.MyFixedUpdate();
			}
		}
    }

    void Update()
    {
		if (gameState == GameState.InGame)
		{
			myPlayer.MyUpdate();
			CameraUpdate();
		}

		for (int x = 0; x < allPlayers.Count; x++)
		{
			Player enemy = allPlayers[x];
			if (enemy.IsPlayer() == false && enemy.isDead == false)
			{
				enemy.MyUpdate();
			}
		}
       
        // Collisions run after all movement so they see this frame's positions; they set the
        // isDead flags that the loop below acts on.
        CollisionSystem.instance.CheckPlayerCollisions(allPlayers);
        CollisionSystem.instance.CheckPlayerToStaticCollision(allPlayers);

		for (int x = 0; x < allPlayers.Count; x++)
		{
			Player player = allPlayers[x];

            if (player.isDead)
            {
				if (player.IsPlayer())
				{
					// Removing shifts the later entries down by one, so x steps back to visit the
					// entry that moved into this slot.
					allPlayers.Remove(myPlayer);
					x--;
					GameOver();
				}
				else
				{
					// Dead AI are revived in place and keep their slot in the list.
					ReStartEnemy(player);
				}
            }
		}
        // Visuals are synced after deaths are handled, so removed or relocated players are drawn
        // where they now are.
        SetPlayers();
        CollisionSystem.instance.GameObjUpdate();
		if (gameState == GameState.InGame)
		{
			leaderboard.MyUpdate();
		}
	}
	
	void CameraUpdate()
    {
        // A fixed z of -10 keeps the camera in front of the 2D plane.
        myCamera.transform.position = (Vector3)myPlayer.Position + new Vector3(0, 0, -10);
    }

    void SpawnAI()
    {
        Player enemy = new EnemyControl();
        Vector2 pos = GetUniquePosition();
        GameObject newEnemyGo = Instantiate(aiPrefab, pos, Quaternion.identity);
        enemy.headTransform = newEnemyGo.transform;
        enemy.mainRigidbody = newEnemyGo.GetComponent<Rigidbody2D>();
        enemy.Position = pos;
        enemy.sprite = newEnemyGo.GetComponent<SpriteRenderer>();
        enemy.skin = SkinManager.instance.GetRandomSkin();
        enemy.sprite.sprite = enemy.skin.car;
        enemy.name = names.getRandomName(false);

        GameObject nameTxtGo = Instantiate(nameTxtPrefab, pos, Quaternion.identity);
        enemy.nameTxt = nameTxtGo.GetComponent<Text>();
        enemy.nameTxt.transform.SetParent(nameCanvas);
        enemy.nameTxt.transform.localScale = Vector3.one;
        enemy.nameTxt.text = enemy.name;

        GameObject trailInstance = Instantiate(trailPrefab, (Vector3)enemy.Position + Random.onUnitSphere * 2, Quaternion.identity);
        enemy.trailRigidbody = trailInstance.GetComponent<Rigidbody2D>();
        trailInstance.GetComponent<DistanceJoint2D>().connectedBody = enemy.mainRigidbody;
        enemy.spring = trailInstance.GetComponent<DistanceJoint2D>();
        trailInstance.GetComponent<SpriteRenderer>().sprite = enemy.skin.topuz;

        enemy.line = newEnemyGo.GetComponent<LineRenderer>();
        enemy.line.material.mainTexture = enemy.skin.line;
        trailInstance.GetComponent<SpriteRenderer>().color = enemy.sprite.color;
        enemy.MyStart();

        // About 90 percent of new AI start with 0 to 99 XP and the rest with 100 to 259, so a few
        // larger rivals exist from the start.
        if (Random.Range(0, 100) < 90)
        {
            enemy.EarnExp(Random.Range(0, 100));
        }
        else
        {
            enemy.EarnExp(Random.Range(100, 260));
        }
        allPlayers.Add(enemy);
    }

    void ReStartEnemy(Player deadEnemy)
    {
        deadEnemy.line.enabled = false;

        deadEnemy.headTransform.position = new Vector3(-1000, 1000, 1000);
        deadEnemy.nameTxt.text = string.Empty;
        // Moving Position far away before picking a spot keeps GetUniquePosition from rejecting
        // points near this player's own old position.
        deadEnemy.Position = new Vector2(-1000, 1000);

        Vector2 newPosition = GetUniquePosition();

        deadEnemy.headTransform.position = newPosition;
        deadEnemy.Position = newPosition;
        // Puts the trail 2.81 units to the right of the new head so it does not start stretched
        // back toward the old spot.
        deadEnemy.spring.transform.position = deadEnemy.Position + new Vector2(2.81f, 0);

        deadEnemy.skin = SkinManager.instance.GetRandomSkin();
        deadEnemy.sprite.sprite = deadEnemy.skin.car;
        deadEnemy.spring.GetComponent<SpriteRenderer>().sprite = deadEnemy.skin.topuz;
        deadEnemy.line.material.mainTexture = deadEnemy.skin.line;

        deadEnemy.name = names.getRandomName(false);
        deadEnemy.nameTxt.text = deadEnemy.name;
        deadEnemy.line.enabled = true;
        deadEnemy.MyStart();

        // Revivals use float ranges and a 95 percent split, so fewer revived AI start large than
        // at first spawn.
        if (Random.Range(0, 100) < 95)
        {
            deadEnemy.EarnExp(Random.Range(0f, 100f));
        }
        else
        {
            deadEnemy.EarnExp(Random.Range(100f, 260f));
        }
    }

    void GameOver()
    {
        gameState = GameState.GameOver;
        // Head and trail are moved off the map before being destroyed; Destroy takes effect at the
        // end of the frame, so the move keeps them out of view until then.
        myPlayer.headTransform.position = new Vector3(-1000, 1000, 1000);
        myPlayer.spring.transform.position = new Vector3(-1000, 1000, 1000);
        myPlayer.line.enabled = false;
        myPlayer.nameTxt.text = string.Empty;
        Destroy(myPlayer.headTransform.gameObject);
        Destroy(myPlayer.spring.gameObject);
        Destroy(myPlayer.nameTxt.gameObject);
        // The best score is replaced only when strictly beaten, and the end-game text is updated
        // at the same time.
        if (Items.bestScore < myPlayer.score)
        {
            guiManager.higheScoreEndGameTxt.text = myPlayer.score.ToString();
            Items.bestScore = myPlayer.score;
        }
        guiManager.InGameMenuPanel.SetActive(false);
        XpManager.instance.CalculateXPtoAdd(myPlayer.score);
        // The menu and ad appear 1.5 s later, after XP has been worked out; Invoke finds the
        // method by name, so renaming ShowMenuAndAds silently breaks this call.
        Invoke("ShowMenuAndAds",1.5f);

    }
    void ShowMenuAndAds()
    {
        guiManager.SetEndGameUI();
        adController.current.showAd();
    }
    /// <summary>
    /// Tries up to 2,500 random points in the 10 to 90 square and returns the first that is at
    /// least 6 units from every player; comparing squared distance with 36 avoids a square root. If
    /// none qualifies it falls back to an unchecked point, and since the int Random.Range is used
    /// there, its coordinates are whole numbers from 10 to 89.
    /// </summary>
    public Vector2 GetUniquePosition()
    {
        for (int i = 0; i < 50 * 50; i++)
        {
            bool unique = true;
            Vector2 newPos = new Vector2();
            newPos.x = Random.Range(10.0f, 90.0f);
            newPos.y = Random.Range(10.0f, 90.0f);

            for (int x = allPlayers.Count - 1; x >= 0; x--)
            {
                if ((allPlayers[x].Position - newPos).sqrMagnitude < 6 * 6)
                {
                    unique = false;
                    break;
                }
            }

            if (unique)
            {
                return newPos;
            }
        }
        return new Vector2(Random.Range(10, 90), Random.Range(10, 90));
    }

    void SetPlayers()
    {
		for (int x = 0; x < allPlayers.Count; x++)
		{
            Player player = allPlayers[x];
            player.headTransform.localEulerAngles = new Vector3(0, 0, player.ForwardAngle);
            // The name label sits half the body scale plus half a unit above the head, so
            // bodyScale 2 puts it 1.5 units up.
            player.nameTxt.transform.position = player.Position + new Vector2(0, player.bodyScale / 2 + 0.5f);
            player.line.SetPosition(0, player.Position);
            // When tied, the line runs to the trail. Otherwise it points two units back along the
            // head's velocity, which gives zero length when the velocity is zero, since a
            // normalized zero vector is zero.
            if(player.tied)
            {
                player.line.SetPosition(1, player.GetTrailPosition());
                
            }
            else
            {
                player.line.SetPosition(1, player.Position - player.mainRigidbody.velocity.normalized * 2);
            }
            
        }
    }
}
